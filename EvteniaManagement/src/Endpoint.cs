/*
 * Holds an address fixed at construction; the constructor requires a non-null, non-empty string
 * and Address returns it unchanged.
 */
namespace Evtenia.Management
{
    public class Endpoint
    {
        private readonly string address;

        public Endpoint(string address)
        {
            Contract.Requires(!string.IsNullOrEmpty(address), "address must not be null or empty.");
            this.address = address;
        }

        public string Address
        {
            get { return this.address; }
        }
    }
}
