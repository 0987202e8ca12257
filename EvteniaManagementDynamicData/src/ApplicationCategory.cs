/*
 * Groups applications under a named, numbered category with a visibility flag, and the assembler
 * fills the application list through the exposed collection.
 */
using System.Collections.Generic;

namespace Evtenia.Management.DynamicData
{
    internal class ApplicationCategory : NamedEntity, IApplicationCategory
    {
        IList<IApplication> m_applications = new List<IApplication>();

        public ApplicationCategory(string name, int id)
            : base(name, id)
        {
        }

        #region IApplicationCategory implementation

        public bool VisibleForDataControl { get; set; }

        /// <summary>
        /// Returns the live list, so anything a caller adds changes this category directly.
        /// </summary>
        public ICollection<IApplication> Applications
        {
            get { return m_applications; }
        }
#endregion
    }
}
