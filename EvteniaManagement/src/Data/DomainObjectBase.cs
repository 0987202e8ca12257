/*
 * Base domain object holding an integer id, which is read-only from outside and set by derived
 * classes through the protected field, and a byte-array Uprn.
 */
using System;

namespace Evtenia.Management.Data
{
    public class DomainObjectBase : IDomainObjectBase
    {
        protected int m_id;
        protected byte [] m_uprn;

        public Int32 Id
        {
            get
            {
                return m_id;
            }
        }

        public Byte[] Uprn
        {
            get
            {
                return m_uprn;
            }
            set
            {
                m_uprn = value;
            }
        }
    }
}
