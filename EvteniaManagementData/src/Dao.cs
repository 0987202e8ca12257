/*
 * Base for data access objects. It holds the ISqlConnectionContext exposed through SqlContext and
 * reports IDto and UnitOfWorkObject as the DTO interface and implementation types. Both
 * constructors are protected, so only subclasses create instances. The context is set either
 * through the constructor or later through SqlContext.
 */
using System;
using Evtenia.Management.Dali;

namespace Evtenia.Management.Data
{
    public class Dao : IDaoImplementation
    {
        /// <summary>
        /// Stays null after the parameterless constructor until SqlContext is assigned.
        /// </summary>
        private ISqlConnectionContext m_sqlConnectionContext;

        //*---------------------------------------------------------
        // Summary: Default constructor
        //---------------------------------------------------------
        protected Dao()
        {
        }

        //*---------------------------------------------------------
        // Summary: Constructor that takes a ISqlConnectionContext
        //---------------------------------------------------------

        protected Dao(ISqlConnectionContext sqlConnectionContext)
        {
            Utils.AssertNullParameter(sqlConnectionContext, "Dao: sqlConnectionContext");
            m_sqlConnectionContext = sqlConnectionContext;
        }

        //*---------------------------------------------------------
        // Summary: SqlContext accessor
        //---------------------------------------------------------

        public ISqlConnectionContext SqlContext
        {
            get { return m_sqlConnectionContext;  }
            set
            {
                // Any new value goes through Utils.AssertNullParameter before it replaces the
                // stored context, the same call the constructor makes.
                Utils.AssertNullParameter(value, "Dao: SqlContext property");
                m_sqlConnectionContext = value;
            }
        }
        //*---------------------------------------------------------
        // Summary: DtoInterfaceType accessor
        //---------------------------------------------------------
        public Type DtoInterfaceType
        {
            // Both type properties return fixed types and do not depend on the context.
            get { return typeof(IDto); }
        }

        //*---------------------------------------------------------
        // Summary: DtoImplementationType accessor
        //---------------------------------------------------------
        public Type DtoImplementationType
        {
            get { return typeof(UnitOfWorkObject); }
        }
    }
}
