using System;
using System.Runtime.Serialization;

namespace Evtenia.Management.Dali
{
	/// <summary>
	/// Exception occurring as a result of a transient state in
	/// the domain layer, such as a failure to retrieve available
	/// resources.
	/// </summary>
	[Serializable]
	public class TransientException : SECException
	{
		public TransientException() : this("Transient error.") { }

		/// <summary>
		/// The data-layer exceptions use a separate range starting at -2147219968, counting up to
		/// -2147219965.
		/// </summary>
		public TransientException(string message)
			: base(-2147219968, message)
		{ }

		public TransientException(string message, Exception exception)
			: base(-2147219968, message, exception)
		{ }

		protected TransientException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	/// Exception occurring as a result of a timeout in the
	/// underlying database connection.
	/// </summary>
	[Serializable]
	public class TimeoutException : SECException
	{
		public TimeoutException() : this("Database command execution time exceeded the client timeout threshold.") { }

		public TimeoutException(string message)
			: base(-2147219967, message)
		{ }

		public TimeoutException(string message, Exception exception)
			: base(-2147219967, message, exception)
		{ }

		protected TimeoutException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	/// Exception occurring when a database command has been invoked
	/// on a connection that has been deadlocked by the database
	/// server.
	/// </summary>
	[Serializable]
	public class DeadlockException : SECException
	{
		public DeadlockException() : this("Database command execution has been aborted in order to resolve deadlock condition.") { }

		public DeadlockException(string message)
			: base(-2147219966, message)
		{ }

		public DeadlockException(string message, Exception exception)
			: base(-2147219966, message, exception)
		{ }

		protected DeadlockException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	/// Exception thrown if connection could not be openned.
	/// </summary>
	[Serializable]
	public class ConnectionException : SECException
	{
		public ConnectionException() : this("Failed to open connection.") { }

		public ConnectionException(string message)
			: base(-2147219965, message)
		{ }

		public ConnectionException(string message, Exception exception)
			: base(-2147219965, message, exception)
		{ }

		protected ConnectionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}
}
