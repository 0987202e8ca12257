using System.Runtime.InteropServices;

namespace Evtenia.Management.Email
{
    /// <summary>
    /// An interface that describes email services.
    /// </summary>
    [Guid("2CDD65C2-642E-4b76-A76C-949473D04DD7")]
    [ComVisible(true)]
    public interface IEmail
    {
        /// <summary>
        /// Sets the recipients.
        /// </summary>
        string[] Recipients { set; }

        /// <summary>
        /// Sets the subject.
        /// </summary>
        string Subject { set; }

        /// <summary>
        /// Sets the body.
        /// </summary>
        string Body { set; }

        /// <summary>
        /// Sets the attachments.
        /// </summary>
        string[] Attachments { set; }

        /// <summary>
        /// Sets the from address.
        /// </summary>
        string From { set; }

        /// <summary>
        /// Sends the mail using SMTP credentials; the last flag lets it fall back to sending
        /// without authorisation.
        /// </summary>
        void SendWithAuthorisation(string serverArg,
                                   int    portArg,
                                   string usernameArg,
                                   string passwordArg,
                                   bool   useSSLArg,
                                   bool   fallbackToNoAuthorisationArg);

        /// <summary>
        /// Sends the mail to the given server on the given port, without credentials.
        /// </summary>
        void Send(string serverArg,
                                   int portArg);

        /// <summary>
        /// Sends the mail to the given server, leaving the port to the implementation.
        /// </summary>
        void Send(string serverArg);
    }
}
