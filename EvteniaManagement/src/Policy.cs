using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Evtenia.Management
{
    /// <summary>
    /// 
    /// </summary>
    /// <remarks>
    /// <para>
    /// </para>
    /// </remarks>
    public class Policy : DomainObject,
        IPolicy
    {
        /// <summary>
        /// Maximum length of a policy name
        /// </summary>
        public const int MaxPolicyNameLength = 128;

        /// <summary>
        /// Variable <c>name</c> ...
        /// </summary>
        private String name;

        /// <summary>
        /// Variable <c>previousName</c> ...
        /// </summary>
        private String previousName;

        /// <summary>
        /// Variable <c>identityTag</c> ...
        /// </summary>
        private string identityTag;

        /// <summary>
        /// Variable <c>policyType</c> ...
        /// </summary>
        private readonly PolicyType policyType;

        /// <summary>
        /// Variable <c>blob</c> ...
        /// </summary>
        private String blob;


        /// <summary>
        /// Variable <c>revisionId</c> ...
        /// </summary>
        private string revisionId;


        /// <summary>
        /// Constructor <c>Policy</c> ...
        /// Creates a policy with the specified name, type, identity tag, and revision Id.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Use this constructor when policies are loaded from the repository.
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public Policy(string name, PolicyType policyType, string identityTag, string revisionId)
        {
            // The repository always supplies all three values; the short constructor generates
            // fresh GUID strings for the tag and revision.
            Contract.Requires(!string.IsNullOrEmpty(name));
            Contract.Requires(!string.IsNullOrEmpty(identityTag));
            Contract.Requires(!string.IsNullOrEmpty(revisionId));

            // The check runs before any field is set, so a rejected name leaves no partially built
            // policy.
            CheckIfNameIsValid(name);

            this.name = name;
            this.policyType = policyType;
            this.identityTag = identityTag;
            // The blob starts empty rather than null so the Blob getter's non-null guarantee holds
            // from construction.
            this.blob = string.Empty;
            this.revisionId = revisionId;
        }

        /// <summary>
        /// Creates a policy with the specified name and type.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="policyType"></param>
        public Policy(string name, PolicyType policyType)
            : this(name, policyType, Guid.NewGuid().ToString(), Guid.NewGuid().ToString())
        {
        }

        /// <summary>
        /// A read-only collection of invalid characters.
        /// </summary>
        public static ReadOnlyCollection<char> InvalidNameChars
        {
            // A new list is built on each read, so callers cannot change the shared set of
            // rejected characters.
            get { return new[] { '\\', '/', '*', '%', '?', ':', '\"', '<', '>', '|' }.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Validates a name to ensure that it is accepted by the system.
        /// </summary>
        /// <param name="name">The name to check.</param>
        private static void CheckIfNameIsValid(String name)
        {
            // Length is counted in UTF-16 chars; a 129-char name is rejected, and one of exactly
            // 128 is accepted.
            if (name.Length > MaxPolicyNameLength)
            {
                throw new PolicyNameTooLongException(string.Format("The name '{0}' is too long for a policy.", name));
            }

            if (name.IndexOfAny(InvalidNameChars.ToArray()) != -1)
            {
                throw new InvalidPolicyNameException(string.Format("The name '{0}' is not a valid name for a policy.", name));
            }
        }


        public void RegenerateRevisionId()
        {
            // A new GUID changes the object hash, so the policy no longer compares equal to its
            // earlier revision.
            revisionId = Guid.NewGuid().ToString();
        }


        /// <summary>
        /// Property <c>Name</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// A policy name
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public string Name
        {
            get
            {
                Contract.Ensures(!String.IsNullOrEmpty(name));
                Contract.Ensures(IsValidName(name));
                return name;
            }

            set
            {
                Contract.Requires(!String.IsNullOrEmpty(value));

                CheckIfNameIsValid(value);

                // Setting the same name again leaves PreviousName as it was, so the pending rename
                // is kept.
                if(name != value && previousName == null)
                {
                    // This records the name before the first change, which is the loaded name;
                    // two renames A to B to C leave PreviousName as A.
                    PreviousName = name;
                }

                name = value;
            }
        }


        /// <summary>
        /// Gets or sets the previous name of the policy. If the policy has not been renamed this will be equal to Name.
        /// </summary>
        public string PreviousName
        {
            get
            {
                // When a policy is created new from the UI, it will have a previous name equal to the name of the policy.
                // For a policy created in this way to publish correctly, the PreviousName property must work for new policies
                
                return previousName ?? Name;
            }
            // A null backing field makes the getter fall back to Name, so a policy that was never
            // renamed reports no change.
            private set { previousName = value; }
        }


        /// <summary>
        /// Gets or sets the Identity Tag of the policy.
        /// </summary>
        public string IdentityTag
        {
            get
            {
                Contract.Ensures(!String.IsNullOrEmpty(identityTag));
                return identityTag;
            }
            set
            {
                Contract.Requires(!String.IsNullOrEmpty(value));
                identityTag = value;
            }
        }


        /// <summary>
        /// Checks whether a name is valid.
        /// </summary>
        /// <param name="candidateName"></param>
        /// <returns>True if the name is valid, false otherwise.</returns>
        public bool IsValidName(string candidateName)
        {
            if (string.IsNullOrEmpty(candidateName))
                return false;

            try
            {
                // Reuses the throwing check so the validity rules live in one place; any exception
                // counts as invalid.
                CheckIfNameIsValid(candidateName);
            }
            catch
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Gets whether the policy's name has changed.
        /// </summary>
        public bool PolicyNameHasChanged()
        {
            // True only after a rename to a different name; for a new policy PreviousName falls
            // back to Name, so this is false.
            return this.PreviousName != this.Name;
        }

        /// <summary>
        /// Property <c>PolicyType</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// The type of the policy
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public PolicyType PolicyType
        {
            get { return policyType; }
        }

        /// <summary>
        /// Gets and sets the revision Id
        /// </summary>
        public string RevisionId
        {
            get
            {
                Contract.Ensures(!string.IsNullOrEmpty(revisionId));
                return revisionId;
            }
            set
            {
                Contract.Requires(!string.IsNullOrEmpty(value));
                revisionId = value;
            }
        }

        /// <summary>
        /// Property <c>Blob</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// The policy blob. See <c>IPolicyDao</c> for details.
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public String Blob
        {
            get
            {
                Contract.Ensures(blob != null);
                return blob;
            }
            set
            {
                Contract.Requires(value != null);
                blob = value;
            }
        }


        /// <summary>
        /// Method <c>Reset</c> ...
        /// </summary>
        /// <remarks>
        /// <para>
        /// </para>
        /// </remarks>
        /// <history>
        /// </history>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Returns a hash of all the policy content used to determine equality.
        /// </summary>
        public override Hash GetObjectHash()
        {
            // Order and members define equality; leaving out a field here would make policies
            // differing in it compare equal.
            return Hasher.Create()
                .With(name)
                .With(identityTag)
                .With((int)policyType)
                .With(blob)
                .With(revisionId)
                .Digest();
        }
    }
}
