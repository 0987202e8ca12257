using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Evtenia.Management
{
	/// <summary>
	/// A specialized hashing function that supports composition of objects via their hash values.
	/// </summary>
	public sealed class Hasher
	{
		#region construction

		/// <summary>
		/// A hasher with nothing added yet digests to Hash.EmptyHash, so an empty hasher and one
		/// that holds a null give different results.
		/// </summary>
		private Hasher()
		{
			this.hashAlgorithm.Initialize();
			this.digest = Hash.EmptyHash;
		}

		/// <summary>
		/// Seeds the digest with the hash of the bytes, or with Hash.NullHash when they are null;
		/// Create() never calls this constructor.
		/// </summary>
		private Hasher(byte[] bytes)
		{
			this.hashAlgorithm.Initialize();
			if (bytes == null)
				this.digest = Hash.NullHash;
			else
				this.digest = new Hash(this.hashAlgorithm.ComputeHash(bytes));
		}

		#endregion
		#region public interface (static)

		/// <summary>
		/// Creates a new hasher to accumulate the hash value of zero or more components.
		/// </summary>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create()
		{
			return new Hasher();
		}

		/// <summary>
		/// Creates a new hasher with an initial boolean.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(bool value)
		{
			// Every typed Create overload starts from an empty hasher and adds one value, so
			// Create(x) and Create().With(x) give the same digest.
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with an initial byte.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(byte value)
		{
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with an initial character.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(char value)
		{
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with an initial double-precision floating-point number.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(double value)
		{
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with an initial single-precision floating-point number.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(float value)
		{
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with an initial 32-bit integer.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(int value)
		{
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with an initial 64-bit integer.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(long value)
		{
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with an initial 16-bit integer.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(short value)
		{
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with an initial string.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(string value)
		{
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with an initial byte array.
		/// </summary>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create(byte[] value)
		{
			return Hasher.Create().With(value);
		}

		/// <summary>
		/// Creates a new hasher with the initial hash value of an object.
		/// </summary>
		/// <typeparam name="T">Any type implementing the <see cref="IHashableObject"/> interface.</typeparam>
		/// <param name="value">The initial value.</param>
		/// <returns>A hasher (never null).</returns>
		public static Hasher Create<T>(T value) where T : IHashableObject
		{
			return Hasher.Create().With<T>(value);
		}

		/// <summary>
		/// Gets the hash value for a boolean without creating an
		/// instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(bool value)
		{
			// Each call builds a new hasher, and with it a new MD5 instance, so these helpers
			// share no state between calls.
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for a byte without creating an
		/// instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(byte value)
		{
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for a character without creating
		/// an instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(char value)
		{
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for a double-precision floating-point
		/// number without creating an instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(double value)
		{
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for a single-precision floating-point
		/// number without creating an instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(float value)
		{
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for a 32-bit integer without
		/// creating an instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(int value)
		{
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for a 64-bit integer without
		/// creating an instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(long value)
		{
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for a 16-bit integer without
		/// creating an instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(short value)
		{
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for a string without creating
		/// an instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(string value)
		{
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for a byte array without creating
		/// an instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash(byte[] value)
		{
			return Hasher.Create(value).Digest();
		}

		/// <summary>
		/// Gets the hash value for an object implementing the
		/// <see cref="IHashableObject"/> interface without
		/// creating an instance of the <see cref="Hasher"/> class.
		/// </summary>
		/// <typeparam name="T">Specifies any type that implements
		/// the <see cref="IHashableObject"/> interface.</typeparam>
		/// <param name="value">The value to hash.</param>
		/// <returns>The calculated hash value.</returns>
		public static Hash GetHash<T>(T value) where T : IHashableObject
		{
			return Hasher.Create<T>(value).Digest();
		}

		/// <summary>
		/// Combines two hashes into a single one. This operation will produce
		/// the same result as the following snippet:
		/// <code>
		///         Hasher hasher = Hasher.Create();
		///         hasher.With(first.Value).With(second.Value);
		///         Hash result = hasher.Digest();
		/// </code>
		/// However, it performs slightly better and results in more
		/// readable code when combining hash values.
		/// </summary>
		/// <param name="first">The hash value to combine first.</param>
		/// <param name="second">The hash value to combine second.</param>
		/// <returns>The combined hash value.</returns>
		public static Hash Combine(Hash first, Hash second)
		{
			// The order matters: Combine(a, b) and Combine(b, a) give different hashes, because
			// each step hashes the running digest followed by the new component.
			return Hasher.Create().With(first.Value).With(second.Value).Digest();
		}

		#endregion
		#region public interface (instance)

		/// <summary>
		/// Accumulates the hash value of a boolean into the current hash.
		/// </summary>
		/// <param name="value">The boolean value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(bool value)
		{
			// BitConverter uses the machine's byte order, so these hashes are only comparable
			// between machines that use the same one.
			this.UpdateDigest(BitConverter.GetBytes(value));
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of a byte into the current hash.
		/// </summary>
		/// <param name="value">The byte value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(byte value)
		{
			// Widening to short means a byte is hashed as two bytes, the same as
			// With((short)value), so With((byte)5) and With((short)5) produce the same digest.
			this.UpdateDigest(BitConverter.GetBytes((short)value));
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of a character into the current hash.
		/// </summary>
		/// <param name="value">The character value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(char value)
		{
			// A char is hashed as its two UTF-16 code unit bytes, so With('A') equals
			// With((short)65).
			this.UpdateDigest(BitConverter.GetBytes(value));
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of a double-precision floating-point
		/// number into the current hash.
		/// </summary>
		/// <param name="value">The double-precision floating-point value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(double value)
		{
			this.UpdateDigest(BitConverter.GetBytes(value));
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of a single-precision floating-point
		/// number into the current hash.
		/// </summary>
		/// <param name="value">The single-precision floating-point value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(float value)
		{
			this.UpdateDigest(BitConverter.GetBytes(value));
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of a 32-bit integer into the current hash.
		/// </summary>
		/// <param name="value">The 32-bit integer value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(int value)
		{
			this.UpdateDigest(BitConverter.GetBytes(value));
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of a 64-bit integer into the  current hash.
		/// </summary>
		/// <param name="value">The 64-bit integer value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(long value)
		{
			this.UpdateDigest(BitConverter.GetBytes(value));
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of a 16-bit integer into the current hash.
		/// </summary>
		/// <param name="value">The 16-bit integer value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(short value)
		{
			this.UpdateDigest(BitConverter.GetBytes(value));
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of a string into the current hash.
		/// </summary>
		/// <param name="value">The string value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(string value)
		{
			// Null is kept distinct from the empty string: null goes through the NullHash branch,
			// while "" hashes zero bytes.
			if (value == null)
				this.UpdateDigest(null);
			else
				this.UpdateDigest(Encoding.UTF8.GetBytes(value));
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of a byte array into the current hash.
		/// </summary>
		/// <param name="value">The byte array value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With(byte[] value)
		{
			this.UpdateDigest(value);
			return this;
		}

		/// <summary>
		/// Accumulates the hash value of an object implementing
		/// the <see cref="IHashableObject"/> interface into the
		/// current hash.
		/// </summary>
		/// <typeparam name="T">Specifies any type implementing the
		/// <see cref="IHashableObject"/> interface.</typeparam>
		/// <param name="value">The value to hash.</param>
		/// <returns>This instance (never null).</returns>
		public Hasher With<T>(T value) where T : IHashableObject
		{
			// For reference types, a null object is folded in the same way as a null string or
			// byte array.
			if (value == null)
				this.UpdateDigest(null);
			else
				this.UpdateDigest(value.GetObjectHash().Value);
			return this;
		}

		/// <summary>
		/// Generates a new hash that incorporates all the
		/// values added to this hasher.
		/// </summary>
		/// <returns>The calculated hash value (never null).</returns>
		public Hash Digest()
		{
			// Clear disposes the MD5 instance, so any With call made after Digest will throw; a
			// hasher is meant for a single digest.
			this.hashAlgorithm.Clear();
            return this.digest;
		}

		#endregion
		#region private interface

		private void UpdateDigest(byte[] bytes)
		{
			if (bytes == null)
			{
				// A null added first gives exactly Hash.NullHash; a null added after other values
				// is chained like any other component.
				if (this.digest == Hash.EmptyHash)
				{
                    this.digest = Hash.NullHash;
				}
				else
				{
					using (MemoryStream stream = new MemoryStream(32))
					{
						// Both writes copy exactly 16 bytes, the MD5 digest size, so the stream
						// always holds 32 bytes: the running digest followed by the new
						// component's digest.
						stream.Write(this.digest.Value, 0, 16);
						stream.Write(Hash.NullHash.Value, 0, 16);
                        this.digest = new Hash(this.hashAlgorithm.ComputeHash(stream.ToArray()));
					}
				}
			}
			else
			{
				using (MemoryStream stream = new MemoryStream(32))
				{
					stream.Write(this.digest.Value, 0, 16);
					// The component is hashed first and only its 16-byte digest is chained, so
					// inputs of any length cost one fixed-size step.
					stream.Write(this.hashAlgorithm.ComputeHash(bytes), 0, 16);
                    this.digest = new Hash(this.hashAlgorithm.ComputeHash(stream.ToArray()));
				}
			}
		}

		#endregion
		#region fields

		private Hash digest;
		private MD5 hashAlgorithm = MD5.Create();

		#endregion
	}
}
