using System;
using System.Runtime.Serialization;

namespace Evtenia.Management
{
	/// <summary>
	///  Base class for all enterprise console exceptions.
	/// </summary>
	[Serializable]
	public class SECException : Exception
	{
		/// <summary>
		/// HResult carries the fixed error code for each subclass; callers can tell the exception
		/// kinds apart by code as well as by type.
		/// </summary>
		protected SECException(int hresult)
		{
			this.HResult = hresult;
		}

		protected SECException(int hresult, string message) : base(message)
		{
			this.HResult = hresult;
		}

		protected SECException(int hresult, string message, Exception exception) : base(message, exception)
		{
			this.HResult = hresult;
		}

		/// <summary>
		/// Needed for deserialisation; the HResult is restored by the base Exception from the
		/// serialised data, not set here.
		/// </summary>
		protected SECException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	} // class SECException

	/// <summary>
	///  Unexpected general exception.
	/// </summary>
	[Serializable]
    public class GeneralException : SECException
	{
        public GeneralException() : this("Unexpected error.") { }

        /// <summary>
        /// Codes count up from -2147220736 for this family; each subclass must keep a distinct,
        /// unchanged value because the code identifies the error.
        /// </summary>
        public GeneralException(string message) 
			: base(-2147220736, message)
		{ }

        public GeneralException(string message, Exception exception)
			: base(-2147220736, message, exception)
		{ }

        protected GeneralException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class GeneralException
    
    /// <summary>
	/// Strict contract excetption. Not visible to the user interface.
	/// </summary>
	[Serializable]
	public class DesignByContractException : GeneralException
	{
		/// <summary>
		/// Inherits GeneralException's code, so it cannot be told apart by HResult, only by type.
		/// </summary>
		public DesignByContractException() : base() {}

		public DesignByContractException(string message) : base(message) {}

		public DesignByContractException(string message, Exception inner) : base(message, inner) {}

		protected DesignByContractException(SerializationInfo sxi, StreamingContext sx) : base(sxi, sx) { }
	}

	/// <summary>
	///  Exception occurs when an existing or identical object name is discovered
	/// </summary>
	[Serializable]
	public class DuplicateNameException : SECException
	{
		public DuplicateNameException() : this("An object with the specified name already exists.") { }
		public DuplicateNameException(string message) 
			: base(-2147220734, message)
		{ }
		public DuplicateNameException(string message, Exception exception)
			: base(-2147220734, message, exception)
		{ }

        protected DuplicateNameException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class DuplicateNameException

	/// <summary>
	///  Exception occurs when a required service object is not found.
	/// </summary>
	[Serializable]
	public class ServiceNotFoundException : SECException
	{
        public ServiceNotFoundException() : this("The required service object was not found.") { }

        public ServiceNotFoundException(string message)
			: base(-2147220735, message)
		{ }

        public ServiceNotFoundException(string message, Exception exception)
			: base(-2147220735, message, exception)
		{ }

        protected ServiceNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class ServiceNotFoundException


    /// <summary>
    ///  Exception occurs when the ContentControl list associated with content rule is missing.
    /// </summary>
    [Serializable]
    public class CCLMissingException : SECException
    {
        public CCLMissingException() : this("Content control list associated with content rule is missing.") { }

        public CCLMissingException(string message)
            : base(-2147220733, message)
        { }

        public CCLMissingException(string message, Exception exception)
            : base(-2147220733, message, exception)
        { }

        protected CCLMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

	/// <summary>
	/// An expression contains unintelligble syntx or terms.
	/// </summary>
	[Serializable]
	public class InvalidExpressionException : SECException
	{
        public InvalidExpressionException() : this("Invalid expression.") { }

        public InvalidExpressionException(string message)
			: base(-2147220732, message)
		{ }

        public InvalidExpressionException(string message, Exception exception)
			: base(-2147220732, message, exception)
		{ }

        protected InvalidExpressionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class InvalidExpressionException
    
	/// <summary>
	/// A name is known, however the object, group or tag with the given name was not found in
    /// the system.
	/// </summary>
	[Serializable]
	public class UnknownNameException : SECException
	{
		public UnknownNameException() : this("The specified object name is not known in the system.") { }

		public UnknownNameException(string message) 
			: base(-2147220731, message)
		{ }

		public UnknownNameException(string message, Exception exception) 
			: base(-2147220731, message, exception)
		{ }

        protected UnknownNameException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class UnknownNameException

	/// <summary>
	///  Exception occurs when a policy name is not valid because it is for example too long or contains invalid characters.
	/// </summary>
	[Serializable]
	public class InvalidPolicyNameException : SECException
	{
        public InvalidPolicyNameException() : this("The policy name is not valid.") { }
		public InvalidPolicyNameException(string message) 
			: base(-2147220730, message)
		{ }
		public InvalidPolicyNameException(string message, Exception exception)
			: base(-2147220730, message, exception)
		{ }

        protected InvalidPolicyNameException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class InvalidPolicyNameException

	/// <summary>
	///  Exception when attempt is made to set a read-only property or call a mutator
	///  on a read-only object.
	/// </summary>
	[Serializable]
	public class ReadOnlyException : SECException
	{
        public ReadOnlyException() : this("The property or object is read-only.") { }

        public ReadOnlyException(string message)
			: base(-2147220729, message)
		{ }

        public ReadOnlyException(string message, Exception exception)
			: base(-2147220729, message, exception)
		{ }

        protected ReadOnlyException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class ReadOnlyException

    /// <summary>
    /// Exception when a specifed subestate doesn't exist
    /// </summary>
    [Serializable]
    public class SubEstateNotFoundException : SECException
    {
        public SubEstateNotFoundException() : this("The sub-estate does not exist.") { }

        public SubEstateNotFoundException(string message)
            : base(-2147220728, message)
        { }

        public SubEstateNotFoundException(string message, Exception exception)
            : base(-2147220728, message, exception)
        { }

        protected SubEstateNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    } // class SubEstateNotFoundException

	/// <summary>
	///  A messaging failure occured when sending a message.
	/// </summary>
	[Serializable]
	public class MessagingFailureException : SECException
	{
        public MessagingFailureException() : this("The messaging subsystem reported a failure.") { }

        public MessagingFailureException(string message)
			: base(-2147220727, message)
		{ }

        public MessagingFailureException(string message, Exception exception)
			: base(-2147220727, message, exception)
		{ }

        protected MessagingFailureException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class MessagingFailureException


	/// <summary>
	///  Exception occurs when data is to be relocalised but the entity is not available.
	/// </summary>
	[Serializable]
	public class LocalisationNotAvailableException : SECException
	{
        public LocalisationNotAvailableException() : this("Localisation is not available for given entity.") { }

        /// <summary>
        /// This code and the ones after it jump to -2147220720 and count up from there, leaving the
        /// values between -2147220727 and -2147220720 unused.
        /// </summary>
        public LocalisationNotAvailableException(string message)
			: base(-2147220720, message)
		{ }

        public LocalisationNotAvailableException(string message, Exception exception)
			: base(-2147220720, message, exception)
		{ }

        protected LocalisationNotAvailableException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class LocalisationNotAvailableException
	
    /// <summary>
	///  Exception occurs during obfuscation or deobfuscation of password or username data.
	/// </summary>
	[Serializable]
	public class ObfuscationErrorException : SECException
	{
        public ObfuscationErrorException() : this("Error obfuscating or deobfuscating data.") { }

        public ObfuscationErrorException(string message)
			: base(-2147220719, message)
		{ }

        public ObfuscationErrorException(string message, Exception exception)
			: base(-2147220719, message, exception)
		{ }

        protected ObfuscationErrorException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class ObfuscationErrorException
  
   /// <summary>
	/// Occurs when an unrecognised, illegal or uninterpretable name is provided.
	/// </summary>
	[Serializable]
	public class InvalidNameException : SECException
	{
        public InvalidNameException() : this("The specified object name is not allowed.") { }

		public InvalidNameException(string message) 
			: base(-2147220718, message)
		{ }

		public InvalidNameException(string message, Exception exception) 
			: base(-2147220718, message, exception)
		{ }

        protected InvalidNameException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	}

	/// <summary>
	///  Exception occurs when a policy name is not valid because it is too long.
	/// </summary>
	[Serializable]
	public class PolicyNameTooLongException : SECException
	{
        public PolicyNameTooLongException() : this("The policy name is too long.") { }

        public PolicyNameTooLongException(string message)
			: base(-2147220717, message)
		{ }

        public PolicyNameTooLongException(string message, Exception exception)
			: base(-2147220717, message, exception)
		{ }

        protected PolicyNameTooLongException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }
	} // class PolicyNameTooLongException

    /// <summary>
    /// Exception occurs when the migration of a server is attempted but a 
    /// migration is already in progress for the server 
    /// </summary>
    [Serializable]
    public class ServerMigrationAlreadyInProgressException : SECException
    {
        public ServerMigrationAlreadyInProgressException() : this("The migration of the server is already in progress.") { }

        public ServerMigrationAlreadyInProgressException(string message)
            : base(-2147220716, message)
        { }

        public ServerMigrationAlreadyInProgressException(string message, Exception exception)
            : base(-2147220716, message, exception)
        { }

        protected ServerMigrationAlreadyInProgressException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// Exception occurs when the migration of a server is to be cancelled but 
    /// the migration could not be cancelled. 
    /// </summary>
    [Serializable]
    public class ServerMigrationCouldNotBeCancelledException : SECException
    {
        public ServerMigrationCouldNotBeCancelledException() : this("The migration of the server could not be cancelled.") { }

        public ServerMigrationCouldNotBeCancelledException(string message)
            : base(-2147220715, message)
        { }

        public ServerMigrationCouldNotBeCancelledException(string message, Exception exception)
            : base(-2147220715, message, exception)
        { }

        protected ServerMigrationCouldNotBeCancelledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// Exception that occurs when a blocking network operation times out.
    /// </summary>
    [Serializable]
    public class NetworkOperationTimedOutException : SECException
    {
        public NetworkOperationTimedOutException() : this("A network operation timed out.") { }

        public NetworkOperationTimedOutException(string message)
            : base(-2147220714, message)
        { }

        public NetworkOperationTimedOutException(string message, Exception exception)
            : base(-2147220714, message, exception)
        { }

        protected NetworkOperationTimedOutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
	
} // namespace Evtenia.Management
