using System;
using System.Net;
using System.Net.Mail;

namespace Evtenia.Management.Email
{
    /// <summary>
    /// An IEmail implementation using .NET's System.Net.Mail.SmtpClient to send. 
    /// The default constructor will cause attachments and recipients to be initialised to an empty
    /// array. fallbackToNoAuthorization will cause the First attempt to send to be with 
    /// username and password specified, then a fallback to no username and password.
    /// </summary>
    public class Email : IEmail
    {
        #region constructor
        /// <summary>
        /// Initialise the fields 
        /// </summary>
        public Email()
        {
            // Starting with empty arrays lets Send loop over recipients and attachments when no
            // setter was called; a null set later would make that loop throw.
            m_recipients = new String[0];
            m_attachments = new String[0];
        }
        #endregion

        #region IEmail implementation

        #region Properties

        /// <summary>
        /// The email addresses of the recipients of the email to be sent. 
        /// </summary>
        public string[] Recipients
        {
            set
            {
                // The array is stored as given, not copied, so changes the caller makes afterwards
                // show up in the next send.
                m_recipients = value;
                foreach (String user in m_recipients)
                {
                    m_log.InfoFormat("Added email recipient: {0}", user);
                }
            }
        }

        /// <summary>
        /// The subject of the email to be sent. 
        /// </summary>
        public string Subject
        {
            set
            {
                m_subject = value;
                m_log.InfoFormat("Email subject set: {0}", m_subject);
            }
        }

        /// <summary>
        /// The body of the email to be sent. 
        /// </summary>
        public string Body
        {
            set
            {
                m_body = value;
                m_log.InfoFormat("Email body set: {0}", m_body);
            }
        }

        /// <summary>
        /// The file paths of attachments to send with the email. 
        /// </summary>
        public string[] Attachments
        {
            set
            {
                m_attachments = value;
                foreach (String file in m_attachments)
                {
                    m_log.InfoFormat("Added email attachment: {0}", file);
                }
            }
        }

        /// <summary>
        /// Sender of the email
        /// </summary>
        public string From
        {
            set
            {
                m_from = value;
                m_log.InfoFormat("Email from set: {0}", m_from);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sends the email to the specified smtp server, port, using the given username and password.
        /// If the flag fallbackToNoAuthorisation is true then the method can fallback to send without
        /// authorisation if the authenticated attempt fails.
        /// </summary>
        /// <param name="server">The DNS name of the SMTP server</param>
        /// <param name="port">The port through which to send the email</param>
        /// <param name="username">The username to use for authenticated send</param>
        /// <param name="password">The password to use for authenticated send</param>
        /// <param name="useSSL">True if SSL should be used for encryption</param>
        /// <param name="fallbackToNoAuthorisation">If true, this flag causes the method to attempt a fallback to 
        ///                                       non-authenticated send on failure.</param>
        public void SendWithAuthorisation(string server, int port, string username, string password, bool useSSL, bool fallbackToNoAuthorisation)
        {
            // The password is left out of this log line; only server, port, username and flags are
            // written.
            m_log.InfoFormat("About to send email, specifying the following: Server: {0}; port: {1}; username: {2}; useSSL: {3}; fallback: {4}",
                              server, port, username, useSSL, fallbackToNoAuthorisation);

            try
            {
                // A fresh client is built for each attempt so the fallback below does not inherit
                // credentials.
                var client = new SmtpClient(server, port);
                // Turned off so that only the explicit credentials below are offered to the
                // server, never the process's Windows identity.
                client.UseDefaultCredentials = false;
                client.EnableSsl = useSSL;
                client.Credentials = new NetworkCredential(username, password);
                this.Send(client);

            }
            catch (Exception)
            {
                // Any failure, not only an authentication failure, leads to the unauthenticated
                // retry, so a bad server name or an unreadable attachment is tried twice.
                if (fallbackToNoAuthorisation)
                {
                    m_log.InfoFormat("Falling back to non-authenticated email, specifying the following: Server: {0}; port: {1}",
                        server, port);

                    // The fallback client sets no Credentials but keeps the requested SSL setting.
                    var client = new SmtpClient(server, port);
                    client.EnableSsl = useSSL;
                    this.Send(client);
                }
                else
                {
                    // Rethrown with throw alone so the original stack trace reaches the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Attempts to send the email to the specified smtp server, port.
        /// </summary>
        /// <param name="server">The DNS name of the SMTP server</param>
        /// <param name="port">The port through which to send the email</param>
        public void Send(string server, int port)
        {
            m_log.InfoFormat("About to send email, specifying the following: Server: {0}; port: {1}",
                     server, port);

            // The port-taking constructor; the server-only overload below leaves the port to
            // SmtpClient's default.
            Send(new SmtpClient(server, port));
        }

        /// <summary>
        /// Attempts to send the email to the specified smtp server on its default port.
        /// </summary>
        /// <param name="server">The DNS name of the SMTP server</param>
        public void Send(string server)
        {
            m_log.InfoFormat("About to send email, specifying the following: Server: {0}",
                     server);

            Send(new SmtpClient(server));
        }


        #endregion

        #endregion

        #region Private Methods
        private void Send(SmtpClient smtp)
        {
            // Disposing the message also disposes its attachments, which releases the attachment
            // files after each attempt.
            using (var mail = new MailMessage())
            {
                try
                {   mail.From = new MailAddress(m_from);
                    mail.Subject = m_subject;
                    mail.Body = m_body;

                    foreach (string attachmentfile in m_attachments)
                    {
                        mail.Attachments.Add(new Attachment(attachmentfile));
                    }

                    foreach (string recipientStr in m_recipients)
                    {
                        mail.To.Add(recipientStr);
                    }

                    m_log.InfoFormat("About to send email with subject '{0}', {1} recipients, and {2} attachments",
                             mail.Subject, mail.To.Count, mail.Attachments.Count);
                    // A failure here propagates to SendWithAuthorisation, which decides whether to
                    // retry.
                    smtp.Send(mail);
                    m_log.Info("Email sent!");
                }
                catch (Exception ex)
                {
                    // The full exception is logged here as well as rethrown, so a failed
                    // authenticated attempt followed by a fallback logs two errors.
                    m_log.ErrorFormat("Failed to send email with subject '{0}' for this reason: {1}", mail.Subject, ex);
                    throw;                 
                }
            }
        }
        #endregion

        #region Member Variables
        private String[] m_recipients;
        private String m_subject;
        private String m_body;
        private String[] m_attachments;
        private String m_from;

        #endregion

        #region logging

        private static readonly log4net.ILog m_log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
