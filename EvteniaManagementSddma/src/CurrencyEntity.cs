/*
 * Holds one immutable record bound to a server: line, version, EngineVersion, VirusDataVersion and
 * IdeChecksum strings plus a rollout DateTime. All of these are set once in the constructor and
 * exposed through getters only. GetObjectHash feeds every field into the hash, in declaration
 * order.
 */
using System;

namespace Evtenia.Management.Sddma
{
    public class CurrencyEntity : DomainObject, ICurrencyEntity
    {
        private readonly IServer server;
        private readonly string line;
        private readonly string version;
        private readonly string engineVersion;
        private readonly string virusDataVersion;
        private readonly string ideChecksum;
        private readonly DateTime rollout;

        /// <summary>
        /// Arguments are stored as given with no checks here; the getters' Ensures state what
        /// callers are expected to supply: a non-null server, a non-empty line and version, and
        /// non-null remaining strings.
        /// </summary>
        public CurrencyEntity(IServer server, string line, string version, string engineVersion, string virusDataVersion, string ideChecksum, DateTime rollout)
        {
            this.server = server;
            this.line = line;
            this.version = version;
            this.engineVersion = engineVersion;
            this.virusDataVersion = virusDataVersion;
            this.ideChecksum = ideChecksum;
            this.rollout = rollout;
        }

        public IServer Server
        {
            get
            {
                Contract.Ensures(this.server != null);
                return this.server;
            }
        }

        public string Line
        {
            get
            {
                Contract.Ensures(!String.IsNullOrEmpty(this.line));
                return this.line;
            }
        }

        public string Version
        {
            get
            {
                Contract.Ensures(!String.IsNullOrEmpty(this.version));
                return this.version;
            }
        }

        public string EngineVersion
        {
            get
            {
                Contract.Ensures(this.engineVersion != null);
                return this.engineVersion;
            }
        }

        public string VirusDataVersion
        {
            get
            {
                Contract.Ensures(this.virusDataVersion != null);
                return this.virusDataVersion;
            }
        }

        public string IdeChecksum
        {
            get
            {
                Contract.Ensures(this.ideChecksum != null);
                return this.ideChecksum;
            }
        }

        public DateTime Rollout
        {
            get
            {
                // Rollout is a value type, so there is no null condition to state.
                Contract.Ensures(true);
                return this.rollout;
            }
        }

        public override Hash GetObjectHash()
        {
            return Hasher.Create().
                With(this.server).
                With(this.line).
                With(this.version).
                With(this.engineVersion).
                With(this.virusDataVersion).
                With(this.ideChecksum).
                With(this.rollout.ToBinary()).
                Digest();
        }
    }
}
