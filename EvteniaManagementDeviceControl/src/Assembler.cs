/*
 * Converts between the parsed device-control policy tree and a live DeviceControlPolicy, in both
 * directions. TransformToDeviceControlPolicy reads the DeviceControlConfiguration in the root's
 * first item and copies its scanning, messaging and per-type access settings onto an existing
 * policy. CreateDeviceControlPolicyDto goes the other way: it walks a policy and builds a new root
 * that holds one fully populated configuration. DeviceControlPolicy calls the first while loading
 * its stored XML and the second inside ToXml.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Utils;

namespace Evtenia.Management.DeviceControl
{
    internal class Assembler
    {
        /// <summary>
        /// Logger named after the declaring type, Assembler.
        /// </summary>
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Convert a any configuration xml string to (perhaps partially) configured device control policy
        /// </summary>
        /// <param name="rootNode">xml string in root policy form</param>
        /// <param name="policy">device control policy instance for the xml be transformed to</param>
        public static void TransformToDeviceControlPolicy(policy rootNode, DeviceControlPolicy policy)
        {
            // Both arguments must be non-null.
            Contract.Requires(rootNode != null && policy != null, "parameters to TransformToDeviceControlPolicy method must be valid");

            // Only the first item is examined, and any later items are ignored. If that item is
            // some other type, the `as` cast yields null and the error below is raised.
            DeviceControlConfiguration configRoot = rootNode.Items[0] as DeviceControlConfiguration;

            if (configRoot == null)
            {
                string errMsg = "TransformToDeviceControlPolicy : policy does not have device control configuration";
                m_log.Error(errMsg);
                throw new ArgumentException(errMsg);
            }

            // Each section is optional. When a section is absent, the policy keeps its current
            // values, which in the constructor path are the factory defaults.
            if (configRoot.scanning != null)
            {
                policy.ScanningEnabled = configRoot.scanning.enabled;
                policy.AlertOnly = configRoot.scanning.alertOnly;
            }

            if (configRoot.messaging != null)
            {
                policy.SnmpAlert = configRoot.messaging.snmp.enabled;
                policy.EmailAlert = configRoot.messaging.smtp.enabled;

                // Addresses are appended to whatever the collection already holds. Existing
                // entries are not replaced.
                foreach (SmtpEmail email in configRoot.messaging.smtp.emailSet)
                {
                    policy.MessagingEmailAddresses.Add(email.address);
                }

                policy.DesktopAlert = configRoot.messaging.desktop.enabled;
                policy.DesktopAlertMessage = configRoot.messaging.desktop.message;
            }

            if (configRoot.devices != null)
            {
                // The devices array is copied into a list before iterating.
                List<Protocol.Parser.Type> items = new List<Protocol.Parser.Type>(configRoot.devices);

                foreach (Protocol.Parser.Type dt in items)
                {
                    // The lookup matches the category by string id and the type by string id. An
                    // unknown pair gives null, so that entry is logged and skipped while the
                    // others are still applied.
                    IDeviceType deviceType = policy.DeviceCategories.GetDeviceType(dt.category, dt.value) as IDeviceType;

                    if (deviceType == null)
                    {
                        m_log.WarnFormat("ignoring unknown device category {0} and/or type {1}", dt.category, dt.value);
                        continue;
                    }

                    // The DTO access value is cast by its underlying number, so the two enums'
                    // numeric values must line up.
                    deviceType.AccessLevel = (Accessibility)dt.access;
                }
            }
        }

        /// <summary>
        /// Every section is always created, even when disabled, so the result never has null
        /// scanning or messaging parts.
        /// </summary>
        public static policy CreateDeviceControlPolicyDto(IDeviceControlPolicy policy)
        {
            policy policyDto = new policy();
            DeviceControlConfiguration configuration = new DeviceControlConfiguration();

            configuration.scanning = new Evtenia.Management.Protocol.Parser.Scanning();
            configuration.scanning.enabled = policy.ScanningEnabled;
            configuration.scanning.alertOnly = policy.AlertOnly;

            configuration.messaging = new Messaging();
            configuration.messaging.desktop = new Desktop();
            configuration.messaging.desktop.message = policy.DesktopAlertMessage;
            configuration.messaging.desktop.enabled = policy.DesktopAlert;
            configuration.messaging.snmp =  new Protocol.Parser.Snmp();
            configuration.messaging.snmp.enabled  = policy.SnmpAlert;

            configuration.messaging.smtp = new Protocol.Parser.Smtp();
            configuration.messaging.smtp.enabled = policy.EmailAlert;
            // The array is sized to the address count and filled in enumeration order through j.
            configuration.messaging.smtp.emailSet = new SmtpEmail[policy.MessagingEmailAddresses.Count];

            int j = 0;

            foreach (string email in policy.MessagingEmailAddresses)
            {
                SmtpEmail smtpEmail = new SmtpEmail();
                smtpEmail.address = email;
                configuration.messaging.smtp.emailSet[j] = smtpEmail;
                j++;
            }
           
            // i is reused as the exemption index within each device type and is reset before each
            // type's loop.
            int i = 0;

            List<Protocol.Parser.Type> devices = new List<Protocol.Parser.Type>();

            // Flattens every type of every category into one entry, including types left at Allow.
            // For example, 2 categories with 3 types each give 6 entries.
            foreach (DeviceCategory deviceCategory in policy.DeviceCategories)
            {
                foreach (DeviceType deviceType in deviceCategory.DeviceTypes)
                {
                    Protocol.Parser.Type device = new Protocol.Parser.Type();
                    device.category = deviceCategory.Id;
                    device.value = deviceType.Id;
                    device.access = (Protocol.Parser.TypeAccess)deviceType.AccessLevel;
                    device.exemption = new Protocol.Parser.Exemption[deviceType.Exemptions.Count];
                    i = 0;
                    foreach (Exemption exemption in deviceType.Exemptions)
                    {
                        Protocol.Parser.Exemption exemptionDto = new Protocol.Parser.Exemption();
                        exemptionDto.deviceId = exemption.Device.DeviceId;
                        exemptionDto.instanceId = exemption.Device.InstanceId;
                        exemptionDto.access = (Protocol.Parser.TypeAccess)exemption.AccessLevel;
                        device.exemption[i] = exemptionDto;
                        i++;
                    }
                    devices.Add(device);
                }
            }

            configuration.devices = devices.ToArray();

            // The root carries this configuration as its only item, which is the Items[0] that
            // TransformToDeviceControlPolicy reads back.
            policyDto.Items = new object[1] { configuration };
            return policyDto;
        }
    }
}
