/*
 * Builds a read-only, language-specific view of an application category for data control. It is
 * made either from a dynamic-data category, which must be visible for data control, or from an id
 * and name given directly. Each application in the source becomes an ApplicationIdentity localised
 * in the same language.
 */
namespace Evtenia.Management.DataControl
{
    using Evtenia.Management.DynamicData;
    using System;

    internal class ApplicationCategory : IApplicationCategory
    {
        /// <summary>
        /// Created with the object, so the id-and-name constructor leaves the category with an
        /// empty but non-null collection.
        /// </summary>
        private ApplicationIdentityCollection m_applicationIdentities = new ApplicationIdentityCollection();
        private int m_id;
        private string m_localisedName;

        public ApplicationCategory(Evtenia.Management.DynamicData.IApplicationCategory applicationCategory, string language)
        {
            if (!applicationCategory.VisibleForDataControl)
            {
                throw new ArgumentException("application category is not visible for data control");
            }
            // A source category with no id gets -1 rather than failing.
            if (!applicationCategory.Id.HasValue)
            {
                this.m_id = -1;
            }
            else
            {
                this.m_id = applicationCategory.Id.Value;
            }
            this.m_localisedName = applicationCategory.GetLocalisedName(language);
            foreach (IApplication application in applicationCategory.Applications)
            {
                // Goes through ApplicationsIdentities, which returns this same field.
                this.ApplicationsIdentities.Add(new ApplicationIdentity(application, language));
            }
        }

        public ApplicationCategory(int id, string localisedName)
        {
            this.m_id = id;
            this.m_localisedName = localisedName;
        }

        public int Id
        {
            get
            {
                return this.m_id;
            }
        }

        public string Name
        {
            get
            {
                return this.m_localisedName;
            }
        }

        public IApplicationIdentityCollection ApplicationsIdentities
        {
            get
            {
                return this.m_applicationIdentities;
            }
        }
    }
}
