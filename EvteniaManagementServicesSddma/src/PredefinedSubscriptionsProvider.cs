namespace Evtenia.Management.Services.Sddma
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using Evtenia.Management.Collections;
    using Evtenia.Management.Common;
    using Evtenia.Management.DomainInfrastructure;
    using Evtenia.Management.Sddma;
    using Microsoft.Win32;

    /// <summary>
    /// On startup the SDDMA product subscriptions are predefined in the registry to following values
    /// 
    /// [HKEY_LOCAL_MACHINE\SOFTWARE\Evtenia\EE\Products\ManagementServerUpdateManager]
    /// BaseVersion=""
    /// ReleaseID="2" ; Version 1.5
    /// Version="1"
    /// 
    /// [HKEY_LOCAL_MACHINE\SOFTWARE\Evtenia\EE\Products\ManagementServerUpdateManagerManual]
    /// BaseVersion=""
    /// ReleaseID="3" ; Version 1.5 Manual
    /// Version="1"
    /// </summary>
    public class PredefinedSubscriptionsProvider : IPredefinedSubscriptionsProvider
    {
        /// <Summary>
        /// This value from 
        /// HKLM\Software\Evtenia\EE\Login\Management_Information\DataFolder 
        /// is used to specify the location of the SDF root folder.
        /// </Summary>
        public const String DataDownloadFolderValueName = "SDFRootPath";

        /// <summary>
        /// This path is relative to HKEY_LOCAL_MACHINE. RegistryKeyAny returns it with that root in
        /// front.
        /// </summary>
        public const string ManagementApplicationsRegKey = @"SOFTWARE\Evtenia\EE\Products";

        const string RootKey = @"HKEY_LOCAL_MACHINE\";

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(PredefinedSubscriptionsProvider));

        internal ISettingsRegistryService SettingsRegistryService { get; set; }

        #region IPredefinedSubscriptionsProvider Members

        /// <Summary>
        /// Returns the registry key that has SDDMA settings for any products.  
        /// </Summary>
        public String RegistryKeyAny
        {
            get
            {
                return RootKey + ManagementApplicationsRegKey;
            }
        }

        /// <summary>
        /// Reads all HKLM\SOFTWARE\Evtenia\EE\Products\* sub-keys. 
        /// Each sub-key represents an SDDMA product the customer 
        /// has requested to download.
        /// </summary>
        /// <returns>
        /// For each HKLM\SOFTWARE\Evtenia\EE\Products\* registry sub-key in the list 
        /// returns the customer predefined subscription information - GUID, Line, and ReleaseId 
        /// together with the registry key name as <see cref="IProductRelease"/> instance.
        /// </returns>
        public IDictionary<string, IProductRelease> ReadPredefinedSubscriptions()
        {
            Dictionary<string, IProductRelease> productReleases = new Dictionary<string, IProductRelease>();
            Dictionary<string, string> productReleaseInformation = new Dictionary<string, string>();
            using (RegistryKey productsKey = Registry.LocalMachine.OpenSubKey(ManagementApplicationsRegKey))
            {
                if (productsKey != null)
                {
                    string[] subKeyNames = productsKey.GetSubKeyNames();
                    foreach (string subKeyName in subKeyNames)
                    {
                        PredefinedSubscriptionsProvider.Log.Info(string.Format("Reading Management Application registry configuration for: {0}", subKeyName));

                        string guid = ReadRegistryValue(productsKey, subKeyName, "Line");
                        string version = ReadRegistryValue(productsKey, subKeyName, "Version");
                        string releaseID = ReadRegistryValue(productsKey, subKeyName, "ReleaseId");
                        string baseVersion = ReadRegistryValue(productsKey, subKeyName, "BaseVersion");
                        // A BaseVersion that is missing or empty becomes null. That makes the
                        // release General rather than StartingPoint.
                        baseVersion = string.IsNullOrEmpty(baseVersion) ? null : baseVersion;
                        // A subkey missing Line, Version or ReleaseId is skipped. Its entry in the
                        // database copy is not kept either, because the whole stored set is
                        // replaced.
                        if ((!String.IsNullOrEmpty(guid)) && (!String.IsNullOrEmpty(version)) && (!String.IsNullOrEmpty(releaseID)))
                        {
                            string guidWithoutBrackets = guid.Replace("{", String.Empty).Replace("}", String.Empty).Trim();
                            ProductRelease productReleaseInfo = new ProductRelease(guidWithoutBrackets, baseVersion, version, baseVersion == null ? ProductReleaseType.Generic : ProductReleaseType.Absolute, releaseID);
                            productReleases.Add(subKeyName, productReleaseInfo);
                            // For example, Line "{A}", Version "1" and no BaseVersion give "{A}#1,
                            // 2;". With BaseVersion "0" the same values give "{A}#0:1, 2;". The
                            // braces stay in this text but are removed from the ProductRelease.
                            string productRelease = (baseVersion == null ? "#" + version : "#" + baseVersion + ":" + version);
                            productReleaseInformation.Add(subKeyName, string.Format("{0}{1}, {2};", guid, productRelease, releaseID));
                        }
                    }

                    // This runs only when the Products key exists. Without that key the stored
                    // copy is left unchanged and the method returns an empty dictionary.
                    StoreRegistryValuesInDatabase(productReleaseInformation);
                }
            }

            return productReleases;
        }

        /// <summary>
        /// Reads HKLM\SOFTWARE\Evtenia\EE\Products\{ManagementApplication} the ReleaseID for the
        /// management application specified by the distribution tag.
        /// </summary>
        /// <param name="distributionTag">The distribution name of a management packages to read the ReleaseID for.</param>
        /// <returns>The ReleaseID as a string of data for the <paramref name="distributionTag"/>, if present in the registry, otherwise <see cref="String.Empty"/>.</returns>
        public string RetrieveReleaseIdByTag(string distributionTag)
        {
            PredefinedSubscriptionsProvider.Log.Info(string.Format(CultureInfo.InvariantCulture, "Checking ReleaseId for: {0}", distributionTag));

            using (RegistryKey productsKey = Registry.LocalMachine.OpenSubKey(ManagementApplicationsRegKey))
            {
                if (productsKey != null)
                {
                    string[] subKeyNames = productsKey.GetSubKeyNames();
                    foreach (string subKeyName in subKeyNames)
                    {
                        // The tag is matched against subkey names without regard to case, and the
                        // first match wins.
                        if (string.Compare(subKeyName, distributionTag, true, CultureInfo.InvariantCulture) == 0)
                        {
                            PredefinedSubscriptionsProvider.Log.Info(string.Format(CultureInfo.InvariantCulture, "Found ReleaseId for: {0}", distributionTag));

                            return this.ReadRegistryValue(productsKey, subKeyName, "ReleaseId");
                        }
                    }
                }
            }

            return String.Empty;
        }

        #endregion

        private string ReadRegistryValue(RegistryKey key, string subKeyName, string valueName)
        {
            // A value that is not a string comes back as null rather than empty. OpenSubKey
            // returns null if the subkey disappears between enumeration and this read.
            object retVal = key.OpenSubKey(subKeyName).GetValue(valueName);
            if (retVal == null)
            {
                return string.Empty;
            }

            return retVal as string;
        }

        private void StoreRegistryValuesInDatabase(IDictionary<string, string> productReleaseInformation)
        {            
            Contract.Assert(productReleaseInformation != null);
            const string SettingsRegistryName = "PredefinedSubscriptions";

            IUnitOfWork unitOfWork = null;
            try
            {
                unitOfWork = SettingsRegistryService.CreateUnitOfWork();
                var repository = SettingsRegistryService.CreateSettingsRegistryRepository(unitOfWork);
                var registry = repository.GetByName(SettingsRegistryName);

                Contract.Assert(registry != null);
                IStringCollection keys = registry.Dictionary.Keys;
                // Every existing entry is removed before the new set is written, so the stored
                // data always mirrors the most recent registry read.
                foreach (string key in keys)
                {
                    registry.Dictionary.Remove(key);
                }

                foreach (var productReleaseInfo in productReleaseInformation)
                {
                    registry.Dictionary.SetAt(productReleaseInfo.Key, productReleaseInfo.Value);
                }

                unitOfWork.Commit();
                // Setting this to null after Commit stops the catch from discarding a unit of work
                // that has already been committed.
                unitOfWork = null;
            }
            catch
            {
                if (unitOfWork != null)
                {
                    unitOfWork.Discard();
                }
            }
        }
    }
}
