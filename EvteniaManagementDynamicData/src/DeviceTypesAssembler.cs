/*
 * Converts parsed device type data into this module's entities. The collection overload walks each
 * parsed category and maps its allowed accessibility values onto the local Accessibility enum. It
 * then copies the category's localised names and builds each nested device type through the
 * single-type overload. It returns the categories and passes the node's version string back
 * through an out parameter. Categories are created by name only, so their Id is null, while device
 * types keep their parsed id. The class has only static members and a private constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.DynamicData
{
    public sealed class DeviceTypesAssembler
    {
        private DeviceTypesAssembler()
        {}

        /// <summary>
        /// Copies the name, id, visibility flag and localised names. A null argument throws
        /// ArgumentNullException before anything is built, and a repeated language code makes
        /// AddLocalisedName throw.
        /// </summary>
        public static IDeviceType Assemble(Evtenia.Management.Protocol.Parser.DeviceType deviceType)
        {
            if (deviceType == null)
            {
                throw new ArgumentNullException("deviceType");
            }

            Evtenia.Management.DynamicData.DeviceType contentDeviceType = new DeviceType(deviceType.name, deviceType.id);

            contentDeviceType.VisibleForDataControl = deviceType.visibleForDataControl;

            foreach (LocalisedName localisedName in deviceType.localisedNames)
            {
                contentDeviceType.AddLocalisedName(localisedName.languageCode, localisedName.name);
            }

            return contentDeviceType;
        }

        public static ICollection<IDeviceTypeCategory> Assemble(deviceTypes node,
            out string version)
        {
            List<IDeviceTypeCategory> assembly = new List<IDeviceTypeCategory>();

            foreach (Evtenia.Management.Protocol.Parser.DeviceTypeCategory category in node.deviceTypeCategory)
            {
                Evtenia.Management.DynamicData.DeviceTypeCategory contentCategory =
                    new DeviceTypeCategory(category.name);

                foreach (Evtenia.Management.Protocol.Parser.Accessibility accessLevel in category.allowedAccessibility)
                {
                    // Translates parser accessibility values to local ones by matching names, so
                    // parsed blockBridged becomes BlockBridged. A value that matches no case is
                    // skipped. Repeated values collapse to one because the category stores levels
                    // as dictionary keys.
                    switch (accessLevel)
                    {
                        case Evtenia.Management.Protocol.Parser.Accessibility.allowed:
                            contentCategory.AddAllowedAccessLevel(DynamicData.Accessibility.Allow);
                            break;
                        case Evtenia.Management.Protocol.Parser.Accessibility.blocked:
                            contentCategory.AddAllowedAccessLevel(DynamicData.Accessibility.Block);
                            break;
                        case Evtenia.Management.Protocol.Parser.Accessibility.readOnly:
                            contentCategory.AddAllowedAccessLevel(DynamicData.Accessibility.ReadOnly);
                            break;
                        case Evtenia.Management.Protocol.Parser.Accessibility.blockBridged:
                            contentCategory.AddAllowedAccessLevel(DynamicData.Accessibility.BlockBridged);
                            break;
                    }
                }

                foreach (LocalisedName localisedName in category.localisedNames)
                {
                    contentCategory.AddLocalisedName(localisedName.languageCode, localisedName.name);
                }

                foreach (Evtenia.Management.Protocol.Parser.DeviceType deviceType in category.deviceType)
                {
                    contentCategory.DeviceTypes.Add(Assemble(deviceType));
                    m_log.Debug("device type " + deviceType.name + " created");
                }

                assembly.Add(contentCategory);
                m_log.Debug("device category " + category.name + " created");
            }

            // The version string is passed back unchanged alongside the assembled categories.
            version = node.version;

            return assembly;
        }
        private static readonly ILog m_log = LogManager.GetLogger (MethodBase.GetCurrentMethod().DeclaringType);
    }
}
