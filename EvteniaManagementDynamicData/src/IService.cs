/*
 * Describes the service's COM-exposed interface. It covers collections of device types, file
 * types, applications and tags, two import calls, policies and a string collection factory.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Evtenia.Management.Collections;

namespace Evtenia.Management.DynamicData
{
    [Guid("D24F9D4B-6C92-47a1-B8DD-5D1AD582B63C")]
    [ComVisible(true)]
    public interface IService
    {
        /// <summary>
        /// Generic and nullable members cannot be described to COM, so these members are hidden
        /// from COM clients while staying usable from .NET.
        /// </summary>
        [ComVisible(false)]
        ICollection<IDeviceTypeCategory> DeviceTypeCategories { get; }

        [ComVisible(false)]
        int? GetDeviceTypeId(string name);
        
        [ComVisible(false)]
        ICollection<IFileTypeCategory> FileTypeCategories { get; }

        [ComVisible(false)]
        ICollection<IApplicationCategory> ApplicationCategories { get; }
        
        [ComVisible(false)]
        ICollection<ITagCategory> AvailableTags { get; }
        
        void ImportContentConditionsFromResource();
        void ImportRulesFromResource(string languageCodeArg);

        IPolicies Policies { get; set; }

        IStringCollection CreateStringCollection();
    }
}
