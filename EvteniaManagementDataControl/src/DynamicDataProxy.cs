/*
 * Wraps the dynamic data service for one language and caches the device types, file types,
 * application categories and tag categories read from it. Each collection property builds its
 * collection on first read, logs the outcome and keeps the result for the proxy's lifetime, so
 * later reads never go back to the service. The Get lookups scan those cached collections, so
 * their first call also triggers the load. The language is captured at construction and has no
 * setter, so localised names stay in the language the proxy was created with.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using log4net.Config;
using System.Diagnostics.Contracts;
using Evtenia.Management.DynamicData;
using Evtenia.Management.Session;
using Evtenia.Management.Common;

namespace Evtenia.Management.DataControl
{
    class DynamicDataProxy
    {
	    private static readonly ILog m_log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private  Evtenia.Management.DynamicData.IService m_service;
        private string m_language;

        /// <summary>
        /// Each cache stays null until its property first runs; after that it holds the built
        /// collection, even when that collection is empty.
        /// </summary>
        private DeviceTypeDefnCollection m_deviceTypes;
        private FileTypeCollection m_fileTypes;
        private ApplicationCategoryCollection m_appCategories;
        private TagCategoryCollection m_tagCategories;

        internal DynamicDataProxy(Evtenia.Management.DynamicData.IService service, string language)
        {
            m_service = service;
            m_language = language;
        }

        internal string Language
        {
            get { return m_language; }
        }

        internal DeviceTypeDefnCollection DeviceTypes
        {
            get
            {
                // When the service reports no categories, the empty collection is still cached and
                // returned, so the service is not asked again. Otherwise device types from every
                // category are flattened into one list, and only those visible for data control
                // are kept.
                if (m_deviceTypes == null)
                {
                    m_deviceTypes = new DeviceTypeDefnCollection();
                    ICollection<IDeviceTypeCategory> dtCategories = m_service.DeviceTypeCategories;
                    if (dtCategories == null)
                    {
                        m_log.Debug("no device types available for data control session");
                        return m_deviceTypes;
                    }
                    foreach (Evtenia.Management.DynamicData.IDeviceTypeCategory cat in dtCategories)
                    {
                        foreach (Evtenia.Management.DynamicData.IDeviceType dt in cat.DeviceTypes)
                        {
                            if (dt.VisibleForDataControl)
                            {
                                m_deviceTypes.Add(new DeviceTypeDefn(dt, m_language));
                            }
                        }
                    }
                    m_log.Debug("device types populated for data control session");
                }
                return m_deviceTypes;
            }
        }

        /// <summary>
        /// Linear scan using case-sensitive string equality; it returns the first match, or null
        /// when no device type has that id.
        /// </summary>
        internal DeviceTypeDefn GetDeviceType(string id)
        {
            foreach (DeviceTypeDefn cat in DeviceTypes)
            {
                if (cat.Id == id)
                {
                    return cat;
                }
            }
            return null;
        }

        internal FileTypeCollection FileTypes
        {
            get
            {
                // Unlike device types, one FileType is built per category and no visibility filter
                // is applied. A null category list leaves the cached collection empty for good.
                if (m_fileTypes == null)
                {
                    Contract.Assert(m_service != null);
                    m_fileTypes = new FileTypeCollection();
                    ICollection<IFileTypeCategory> ftCategories = m_service.FileTypeCategories;
                    if (ftCategories == null)
                    {
                        m_log.Debug("no file types available for data control session");
                        return m_fileTypes;
                    }
                    foreach (Evtenia.Management.DynamicData.IFileTypeCategory cat in ftCategories)
                    {
                        m_fileTypes.Add(new FileType(cat, m_language));
                    }
                    m_log.Debug("file types populated for data control session");
                }
                return m_fileTypes;
            }
        }

        internal FileType GetFileType(string id)
        {
            foreach (FileType cat in FileTypes)
            {
                if (cat.Id == id)
                {
                    return cat;
                }
            }
            return null;
        }

        internal ApplicationCategoryCollection Applications
        {
            get
            {
                // Visibility is checked per category, so a category hidden from data control drops
                // all of its applications.
                if (m_appCategories == null)
                {
                    Contract.Assert(m_service != null);
                    m_appCategories = new ApplicationCategoryCollection();
                    ICollection<Evtenia.Management.DynamicData.IApplicationCategory> dynAppList = m_service.ApplicationCategories;
                    if (dynAppList == null)
                    {
                        m_log.Debug("no applications available for data control session");
                        return m_appCategories;
                    }
                    foreach (Evtenia.Management.DynamicData.IApplicationCategory categ in dynAppList)
                    {
                        if (categ.VisibleForDataControl)
                        {
                            m_appCategories.Add(new ApplicationCategory(categ, m_language));
                        }
                    }
                    m_log.Debug("applications populated for data control session");
                }
                return m_appCategories;
            }
        }

        internal ApplicationCategory GetApplicationCategory(int id)
        {
            foreach (ApplicationCategory cat in Applications)
            {
                if (cat.Id == id)
                {
                    return cat;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches every identity in every cached category and returns the first match. An
        /// application that belongs only to a hidden category is not found.
        /// </summary>
        public ApplicationIdentity GetApplication(string id)
        {
            foreach (ApplicationCategory cat in Applications)
            {
                foreach (ApplicationIdentity ident in cat.ApplicationsIdentities)
                {
                    if (ident.Id == id)
                    {
                        return ident;
                    }
                }
            }
            return null;
        }

        internal TagCategoryCollection TagCategories
        {
            get
            {
                // Tag categories are stored keyed by the Value of each category's Id, and no
                // visibility filter is applied.
                if (m_tagCategories == null)
                {
                    m_tagCategories = new TagCategoryCollection();
                    ICollection<Evtenia.Management.DynamicData.ITagCategory> dynTagList = m_service.AvailableTags;
                    if (dynTagList == null)
                    {
                        m_log.Debug("no tag categories available for data control session");
                        return m_tagCategories;
                    }
                    foreach (Evtenia.Management.DynamicData.ITagCategory categ in dynTagList)
                    {
                        m_tagCategories.Add(categ.Id.Value, new TagCategory(categ, m_language));
                    }
                    m_log.Debug("tag categories populated for data control session");
                }
                return m_tagCategories;
            }
        }
    }
}
