/*
 * Holds a user name and a password, keeping the password only inside a Secret object and returning
 * that object's String when the password is read; both values must be non-null.
 */
using System;
using Evtenia.Management.Security;

namespace Evtenia.Management.Sddma
{
    public class Credentials : ValueObject, ICredentials
    {
        private string userName;
        /// <summary>
        /// Replaced with a new Secret on every password assignment rather than updated in place.
        /// </summary>
        private Secret passwordSecret;

        public Credentials(string userName, string password)
        {
            Contract.Requires(userName != null);
            Contract.Requires(password != null);

            this.userName = userName;
            this.passwordSecret = new Secret(password);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public Credentials(ICredentials other)
        {
            Contract.Requires(other != null);

            this.userName = other.UserName;
            // Copies by reading the other's plain password and wrapping it in a fresh Secret, so
            // the two instances do not share one Secret object.
            this.passwordSecret = new Secret(other.Password);
        }

        public static Credentials CreateDefault()
        {
            // Empty strings meet the non-null preconditions.
            return new Credentials("", "");
        }

        #region ICredentials Members

        public string UserName
        {
            get
            {
                Contract.Ensures(this.userName != null);
                return this.userName;
            }
            set
            {
                Contract.Requires(value != null);
                this.userName = value;
            }
        }

        public string Password
        {
            get
            {
                Contract.Assert(this.passwordSecret != null);
                string pwd = this.passwordSecret.String;

                Contract.Ensures(pwd != null);
                return pwd;
            }
            set
            {
                Contract.Requires(value != null);
                this.passwordSecret = new Secret(value);
            }
        }

        #endregion

        #region IHashableObject Members

        public override Hash GetObjectHash()
        {
            // Hashes the Secret object rather than the plain password string.
            return Hasher.Create().With(this.userName).With(this.passwordSecret).Digest();
        }

        #endregion
    }
}
