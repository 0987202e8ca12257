using System;
using System.Diagnostics.Contracts;
using System.IO;

namespace Evtenia.Management.Services.Messaging
{
    /// <summary>
    /// Pairs one endpoint's payload with the application it belongs to and whether it is an event,
    /// status, action or policy.
    /// </summary>
    internal class MessagePacket
    {
        private readonly Endpoint endpoint;
        private readonly string application;
        private readonly Stream data;
        private readonly PacketType type;

        public MessagePacket(string application, Endpoint endpoint, Stream data, PacketType type)
        {
            Contract.Requires(application != null);
            Contract.Requires(endpoint != null);

            this.endpoint = endpoint;
            this.application = application;
            // Data may be null; ToString, Equals and GetHashCode handle that.
            this.data = data;
            this.type = type;
        }

        public Endpoint Endpoint
        {
            get { return endpoint; }
        }

        public string Application
        {
            get { return application; }
        }

        public Stream Data
        {
            get { return data; }
        }

        public PacketType Type
        {
            get { return type; }
        }

        /// <summary>
        /// returns the detailed info of the packet
        /// </summary>
        public override string ToString()
        {
            return string.Format("Object: MessagePacket. Value: Endpoint({0}) Application({1}) Type({2}) Data[{3}]",
                this.Endpoint.ToString(), this.Application.ToString(), this.Type.ToString(), (this.data != null) ? this.data.Length.ToString() : "{null}");
        }

        #region Object Equality

        /// <summary>
        /// Two packets are equal if their endpoint address and application are equal, enumerables equal and their data is equal, position aside.
        /// </summary>
        /// <param name="obj">Object to compare against.</param>
        /// <returns>True if the Packet is equal to another packet</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // An object of another type becomes null here and so compares unequal.
            return this.Equals(obj as MessagePacket);
        }

        /// <summary>
        /// Two packets are equal if their endpoint address and application are equal and their data is equal, position aside.
        /// </summary>
        /// <param name="p">Packet to compare against.</param>
        /// <returns>True if the parameters are equal.</returns>
        public bool Equals(MessagePacket p)
        {
            if (p == null)
            {
                return false;
            }

            // Compare current object with passed in object
            bool equal = this.endpoint.Address.CompareTo(p.endpoint.Address) == 0;
            equal &= this.application.CompareTo(p.application) == 0;
            equal &= type == p.type;
            if (this.data == null || p.data == null)
            {
                return equal && this.data == p.data;
            }

            // Different lengths end the comparison before any bytes are read.
            equal &= this.data.Length == p.data.Length;

            // do a byte-by-byte comparison of each stream
            if (equal)
            {
                // starting at the 0th byte of each stream
                this.data.Position = 0;
                p.data.Position = 0;

                for (int idx = 0; idx != this.data.Length; idx++)
                {
                    if (this.data.ReadByte() != p.data.ReadByte())
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Hash code of the packet
        /// </summary>
        /// <returns>The XOR of the endpoint, application, data length and type hash codes</returns>
        public override int GetHashCode()
        {
            // The hash uses the stream length, not the stream object, so equal packets hash alike.
            return this.endpoint.GetHashCode() ^ this.application.GetHashCode() ^
                   (this.data != null ? this.data.Length.GetHashCode() : 0) ^ this.type.GetHashCode();
        }

        #endregion
    }
}
