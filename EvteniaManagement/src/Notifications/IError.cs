using System;
using System.Runtime.InteropServices;
using Evtenia.Management.Common;
 

namespace Evtenia.Management.Notifications
{
    /// <summary>
    /// IError is an interface that wraps a MIN instance
    /// and descibes access to manage the underlying object.
    /// </summary>
    [Guid("F4CA61E5-E953-44c7-BFA1-A821F3B72F56")]
    [ComVisible(true)]
    public interface IError : IDomainObject
    {
        /// <summary>
        /// Gets the computer this error is against.
        /// </summary>
        /// <value>The computer.</value>
        int EndpointId { get; }

        /// <summary>
        /// Gets the application for this error.
        /// </summary>
        /// <value>The application.</value>
        string Application { get; }

        /// <summary>
        /// Gets the group within the application for this error.
        /// </summary>
        /// <value>The group.</value>
        string Group { get; }

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        DateTime Timestamp { get; }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        string UserName { get; }

        /// <summary>
        /// Gets the code.
        /// </summary>
        /// <value>The code.</value>
        int Code { get; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        ITranslatable Message { get; }

        /// <summary>
        /// Gets a value indicating whether this error is outstanding.
        /// </summary>
        /// <value><c>true</c> if outstanding; otherwise, <c>false</c>.</value>
        bool IsOutstanding { get; }

        /// <summary>
        /// Clears this error, i.e. sets the IsOutstanding flag to <c>false</c>.
        /// </summary>
		void Clear();
    }
}
