using System;
using System.Diagnostics.Contracts;
using Evtenia.Management.Common;

namespace Evtenia.Management.Notifications
{
	/// <summary>
	/// Defines an error condition signaled by an endpoint to the remote management
	/// service core, with meaningful notifications if the optional application information
	/// is provided when the instance is created. When application information is
	/// provided, the <see cref="Message"/> property is used to format a message that conveys 
	/// the linguistically relevant information.
	/// </summary>
	public class Error
		: DomainObject, IError
	{
		#region constructors

		/// <summary>
		/// Creates an error instance.
		/// </summary>
		/// <param name="endpointId">The ID of the remote endpoint.</param>
		/// <param name="application">The application information.</param>
		/// <param name="group">The application group for the localized message.</param>
		/// <param name="timestamp">The date/time (in UTC) of the remote error.</param>
		/// <param name="userName">The currently logged on user at the remote endpoint.</param>
		/// <param name="code">The error code.</param>
		/// <param name="message">The localized message text for a descriptive message
		/// for the error.</param>
		/// <param name="isOutstanding">True to indicate that the instance holds an outstanding state,
		/// with respect to an error log, otherwise false.</param>
		public Error(int endpointId, string application, string group, DateTime timestamp, string userName, int code, ITranslatable message, bool isOutstanding)
		{
			#region design by contract

			// Group and message are required only when an application is given; without one, the
			// error may carry nulls, as CreateEmpty does.
			if (!String.IsNullOrEmpty(application))
			{
				Contract.Requires(group != null);
				Contract.Requires(message != null);
			}

			#endregion

			this.endpointId = endpointId;
			this.application = application;
			this.group = group;
			this.timestamp = timestamp;
			this.userName = userName;
			this.code = code;
			this.message = message;
			this.isOutstanding = isOutstanding;
		}

        /// <summary>
        /// Creates an error without direct meaningful values for our consumption
        /// </summary>
        /// <param name="endpointId">The ID of the remote endpoint.</param>
        /// <returns>Error with default values</returns>
		public static Error CreateEmpty(int endpointId)
		{
			// Gives DateTime.MinValue, code 0 and not outstanding; the string getters return empty
			// strings for its nulls.
			return new Error(endpointId, null, null, DateTime.MinValue, null, 0, null, false);
		}

		#endregion
		#region public interface

		/// <inheritdoc cref="IError.EndpointId" />
		public int EndpointId
		{
			get { return this.endpointId; }
		}

		/// <inheritdoc cref="IError.Application" />
		public string Application
		{
			// Null is kept in the field but shown as an empty string, so the hash still tells null
			// from "" while callers never see null.
			get { return this.application ?? String.Empty; }
		}

		/// <inheritdoc cref="IError.Group" />
		public string Group
		{
			get { return this.group ?? String.Empty; }
		}

		/// <inheritdoc cref="IError.Timestamp" />
		public DateTime Timestamp
		{
			get { return this.timestamp; }
		}

		/// <inheritdoc cref="IError.UserName" />
		public string UserName
		{
			get { return this.userName ?? String.Empty; }
		}

		/// <inheritdoc cref="IError.Code" />
		public int Code
		{
			get { return this.code; }
		}

		/// <inheritdoc cref="IError.Message" />
		public ITranslatable Message
		{
			get
			{
				#region design by contract

				if (!String.IsNullOrEmpty(this.application))
				{
					Contract.Ensures(Contract.Result<ITranslatable>() != null);
				}

				#endregion

				return this.message;
			}
		}

		/// <inheritdoc cref="IError.IsOutstanding" />
		public bool IsOutstanding
		{
			get { return this.isOutstanding; }
		}

		/// <inheritdoc cref="IError.Clear" />
		public void Clear()
		{
			// The only mutable field, so Clear changes the value returned by GetObjectHash.
			this.isOutstanding = false;
		}

		#endregion
		#region ValueObject implementation

		/// <inheritdoc cref="ValueObject.GetObjectHash" />
		public override Hash GetObjectHash()
		{
			// The field order is part of the hash; reordering these calls changes every stored or
			// compared hash of an error.
			return Hasher.Create()
				.With(this.endpointId)
				.With(this.application)
				.With(this.timestamp.ToBinary())
				.With(this.userName)
				.With(this.code)
				.With(this.message)
                .With(this.group)
				.With(this.isOutstanding)
				.Digest();
		}

		#endregion
		#region fields

		private readonly int endpointId;
		private readonly string application;
		private readonly string group;
		private readonly DateTime timestamp;
		private readonly string userName;
		private readonly int code;
		private readonly ITranslatable message;
		private bool isOutstanding;

		#endregion
	}
}
