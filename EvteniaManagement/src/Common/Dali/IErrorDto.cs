using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Common.Dali
{
    /// <summary>
    /// IError DTO for declaring the structure of Errors and providing
    /// transport between level 3 and level 4 of Glue.
    /// </summary>
    public interface IErrorDto : IDto
    {
    	/// <summary>
        /// Gets or sets the time at which the error occurred.
        /// </summary>
        /// <value>The time.</value>
        DateTime AlertTime { get; set; }

        /// <summary>
        /// Id of the computer the error belongs to; IError exposes this as EndpointId.
        /// </summary>
        int ComputerId { get; set; }

        /// <summary>
        /// Gets or sets the entity info. This is an opaque string from the point of view of the system and
        /// is used for further scoping/distinguishing the error.
        /// </summary>
        /// <value>The entity info.</value>
        string EntityInfo { get; set; }

        /// <summary>
        /// Gets or sets the insert1.
        /// </summary>
        /// <value>The insert1.</value>
        string Insert1 { get; set; }

        /// <summary>
        /// Gets or sets the insert2.
        /// </summary>
        /// <value>The insert2.</value>
        string Insert2 { get; set; }

        /// <summary>
        /// Gets or sets the insert3.
        /// </summary>
        /// <value>The insert3.</value>
        string Insert3 { get; set; }

        /// <summary>
        /// Gets or sets the insert4.
        /// </summary>
        /// <value>The insert4.</value>
        string Insert4 { get; set; }

        /// <summary>
        /// Gets or sets the insert5.
        /// </summary>
        /// <value>The insert5.</value>
        string Insert5 { get; set; }

        /// <summary>
        /// Gets or sets the message code.
        /// </summary>
        /// <value>The message code.</value>
        string MessageCode { get; set; }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>The number.</value>
        int Number { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IError"/> is outstanding.
        /// </summary>
        /// <value><c>true</c> if outstanding; otherwise, <c>false</c>.</value>
        bool Outstanding { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        string Source { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        string UserName { get; set; }
    }
}
