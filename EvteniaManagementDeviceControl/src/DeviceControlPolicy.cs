/*
 * Holds one device control policy: alert switches, a desktop alert message, alert email addresses,
 * scanning and alert-only flags, and per-device-type access levels and exemptions, all mirrored to
 * a database record. Construction resets everything to factory values and then overlays the
 * record's name, its XML content and its exemptions, and finally registers the policy with the
 * session. Property setters mark the shared state as changed only when a value really differs, and
 * the address collection keeps its own change flag. UpdateDatabaseObject writes a changed policy
 * back to the record and audits it, and the session then reports commit or rollback.
 */
using System;
using System.Reflection;
using log4net;
using Evtenia.Management.Auditing.Interfaces;
using Evtenia.Management.Collections;
using Evtenia.Management.DeviceControl.Dali;
using Evtenia.Management.Protocol.DeviceControl;
using Evtenia.Management.Protocol.Parser;
using Evtenia.Management.Session;

namespace Evtenia.Management.DeviceControl
{
    /// <summary>
    /// This class represents the device control policy class which 
    /// holds all settings for device control policy.
    /// </summary>
    internal class DeviceControlPolicy : IDeviceControlPolicy, IPersistentObject
    {
        /// <summary>
        /// Constructor the Device Control Policy.
        /// </summary>
        /// <param name="registrar">session instance to which this object belongs to</param>
        /// <param name="dbPolicy">database object</param>
        /// <param name="deviceCategories">Device types collection , from which device type instances can be obtained</param>
        /// <param name="isDefaultPolicy">is this the default policy or a normal policy</param>
        public DeviceControlPolicy(ISessionRegistrar registrar, IDeviceControlPolicyDto dbPolicy, IDeviceCategoryCollection deviceCategories, bool isDefaultPolicy)
        {
            // These fields must be set before the next two calls, because both read the record and
            // walk the device categories.
            m_session = registrar;
            m_dbPolicy = dbPolicy;
            m_deviceCategories = deviceCategories;
            // Factory values go first so that settings missing from the XML, or a whole XML that
            // fails the schema, keep their defaults; this also clears old exemptions before the
            // record's exemptions are attached.
            SetToFactoryConfiguration();
            // Any state change made while loading is discarded, because the constructor assigns
            // m_state again right after this.
            SetFromDataBaseObject();
            // Whatever the load did to the address collection does not count as a user change.
            m_messagingEmailAddresses.Dirty = false;

            // A policy whose record holds no configuration yet (a new one) starts as changed, so its
            // first UpdateDatabaseObject writes it; one loaded with its configuration starts clean.
            m_state = String.IsNullOrEmpty(m_dbPolicy.ContentXml) ? PersistentObjectState.InUseDirty : PersistentObjectState.InUse;

            m_session.Register(this);
            m_isDefaultPolicy = isDefaultPolicy;
        }

        /// <summary>
        /// Xml to policy conversion. This is used to fill the device control policy from xml content.
        /// </summary>
        /// <param name="xml">xml string representation of policy content</param>
        private void SetFromXML(string xml)
        {
            // Empty or null content leaves the factory values in place and only logs a warning.
            if (!String.IsNullOrEmpty(xml))
            {
                policy rootNode;
                try 
                {
                    // Only an InvalidOperationException from parsing is caught, and it leaves the
                    // factory values; any other exception reaches the constructor.
                    rootNode = m_scribe.FromXml(xml);
                }
                catch (InvalidOperationException ioe)
                {
                    m_log.Warn("SetFromXml: Config Xml for device control policy is not conforming to schema, default config values will be used.", ioe);
                    // policy is conflict with policy schema, then abandon xml, use default config values
                    return;
                }
                
                // Copies the parsed values into this instance.
                Assembler.TransformToDeviceControlPolicy(rootNode, this); 
            }
            else
            {
                m_log.Warn("SetFromXml: Xml for device control policy is either empty or null");
            }
        }

        /// <summary>
        /// Sets a new state from the database object.
        /// </summary>        
        private void SetFromDataBaseObject()
        {
            m_name = m_dbPolicy.Name;
            SetFromXML(m_dbPolicy.ContentXml);


            // The name and XML settings have already been applied at this point, so only the
            // exemption import is skipped.
            if (m_dbPolicy.Exemptions == null)
            {
                m_log.Info("SetFromDatabaseObject : Exemption list is empty on database policy, no exemption imported to policy");
                return;
            }

            // Each exemption goes to the first device type whose NumericId equals its
            // DeviceTypeId, and the flag stops both loops. For example, with types 3 and 7 in the
            // first category, an exemption for 7 attaches there, and a type 7 in a later category
            // gets nothing. An exemption that matches no type is dropped without a log entry.
            foreach (IExemptionDetailDto exemptionDto in m_dbPolicy.Exemptions.Values)
            {
                bool deviceMatched = false;
                foreach (DeviceCategory category in m_deviceCategories)
                {
                    foreach (IDeviceType deviceType in category.DeviceTypes)
                    {
                        if (exemptionDto.Device.DeviceTypeId == deviceType.NumericId)
                        {
                            // The device gets its own DeviceType built from the id, name and
                            // numeric id, not the instance held in the category collection.
                            IDevice device = new Device(exemptionDto.Device, new DeviceType(deviceType.Id, deviceType.Name, deviceType.NumericId));

                            IExemption exemption = new Exemption(m_session, device, exemptionDto);
                            deviceType.Exemptions.Add(exemption);
                            deviceMatched = true;
                            break;
                        }
                    }
                    if (deviceMatched) break;
                }
            }
        }

        /// <summary>
        /// Sets the policy name from SetName delegate
        /// </summary>
        private void SetName(string name)
        {
            // Passed as a delegate to PersistentObjectHelper.ChangeName.
            m_name = name;
        }

        #region IPersistentObject Members

        /// <summary>
        /// Changes to the address collection go through the collection and not through a setter
        /// here, so its own flag is checked as well.
        /// </summary>
        public bool Dirty
        {
            get
            { return m_state == PersistentObjectState.InUseDirty || m_messagingEmailAddresses.Dirty; }
        }

        /// <summary>
        /// Clears both sources of Dirty; it is called only after the record has been updated.
        /// </summary>
        private void Clean()
        {
            m_state = PersistentObjectState.InUse;
            m_messagingEmailAddresses.Dirty = false;
        }

        #endregion

        #region IDeviceControlPolicy Properties      

        public string Name
        {
            get { return m_name; }
            set
            {
                PersistentObjectHelper.ChangeName<DeviceControlPolicy, DeviceControlPolicy>(
                    m_session,
                    this,
                    ref m_state,
                    this.SetName,
                    m_name,
                    value);
            }
        }

        public bool DesktopAlert
        {
            get { return m_desktopAlert; }
            set
            {
                // Setting the same value again leaves the state untouched, so a no-op assignment
                // does not trigger a database write; the other flag setters follow the same rule.
                if (m_desktopAlert != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
                    m_desktopAlert = value;
                }
            }
        }

        public string DesktopAlertMessage
        {
            get { return m_desktopAlertMessage; }
            set
            {
                // A null value is refused and the old text kept, while an empty string is
                // accepted.
                if (value == null)
                {
                    m_log.Warn("DesktopAlertMessage.set, null value is set! null is not allowed, original value " + m_desktopAlertMessage + " will be kept");
                    return;
                }

                if (m_desktopAlertMessage != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
                    m_desktopAlertMessage = value;
                }
            }
        }

        public bool EmailAlert
        {
            get { return m_emailAlert; }
            set
            {
                if (m_emailAlert != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
                    m_emailAlert = value;
                }
            }
        }

        /// <summary>
        /// There is no setter; callers edit the collection in place, and Dirty picks that up
        /// through the collection's flag.
        /// </summary>
        public IMarkedStringCollection MessagingEmailAddresses
        {
            get { return m_messagingEmailAddresses; }
        }

        public bool ScanningEnabled
        {
            get { return m_scanningEnabled; }
            set
            {
                if (m_scanningEnabled != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
                    m_scanningEnabled = value;
                }
            }
        }

        public bool SnmpAlert
        {
            get { return m_snmpAlert; }
            set
            {
                if (m_snmpAlert != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
                    m_snmpAlert = value;
                }
            }
        }

        public bool AlertOnly
        {
            get { return m_alertOnly; }
            set
            {
                if (m_alertOnly != value)
                {
                    PersistentObjectHelper.UpdateStateForDataChange(ref m_state);
                    m_alertOnly = value;
                }
            }
        }

        #endregion

        #region IPolicy Members

        /// <summary>
        /// Get the xml representation of this policy.
        /// </summary>
        public string ToXml()
        {
            // Assembler builds the policy DTO from the current state, and the scribe serializes
            // it, the reverse of SetFromXML.
            policy rootPolicy = Assembler.CreateDeviceControlPolicyDto(this);
            return m_scribe.ToXml(rootPolicy);
        }

        /// <summary>
        /// Set the policy back to factory configuration.
        /// </summary>
        public void SetToFactoryConfiguration()
        {
            // Factory configuration has only the desktop alert on, every other switch off, and,
            // further down, every device type set to Allow with no exemptions.
            m_desktopAlert = true;
            m_desktopAlertMessage = "";
            m_emailAlert = false;

            m_messagingEmailAddresses.Clear();
            m_scanningEnabled = false;
            m_snmpAlert = false;
            m_alertOnly = false;

            foreach (DeviceCategory category in m_deviceCategories)
            {
                foreach (DeviceType deviceType in category.DeviceTypes)
                {
                    deviceType.AccessLevel = Accessibility.Allow;
                    deviceType.Exemptions.Clear();
                }
            }
            // An existing correlation id is kept; only a missing or empty one gets the factory
            // marker.
            if (String.IsNullOrEmpty(m_dbPolicy.CorrelationId))
            {
                m_dbPolicy.CorrelationId = "FactoryDefault";
            }
        }

        /// <summary>
        /// The scalar values go through the setters, so only real differences mark the policy as
        /// changed. The name and the default-policy flag are not copied.
        /// </summary>
        public void Copy(IDeviceControlPolicy other)
        {
            DesktopAlert = other.DesktopAlert;
            DesktopAlertMessage = other.DesktopAlertMessage;
            EmailAlert = other.EmailAlert;
            // Replaces the collection instead of changing it, so Dirty then depends on the new
            // collection's own flag.
            m_messagingEmailAddresses = new MarkedStringCollection(other.MessagingEmailAddresses);
            
            ScanningEnabled = other.ScanningEnabled;
            SnmpAlert = other.SnmpAlert;
            AlertOnly = other.AlertOnly;
            // Replacing the categories does not change m_state by itself, and the "as" cast yields
            // null if the clone is not an IDeviceCategoryCollection.
            m_deviceCategories = other.DeviceCategories.Clone() as IDeviceCategoryCollection;
        }

        public IDeviceCategoryCollection DeviceCategories
        {
            // Assigning here does not mark the policy as changed.
            set { m_deviceCategories = value; }
            get { return m_deviceCategories; }
        }

        public bool IsDefaultPolicy
        {
            get { return m_isDefaultPolicy; }
        }


        #endregion

        #region IDto Members

        public int Id
        {
            get { return m_dbPolicy.Id; }
        }

        public bool Modified
        {
            // Besides Dirty, the policy counts as modified when it is subordinate or when the
            // record carries the deleted or modified flag, which UpdateDatabaseObject sets.
            get { return ((Dirty || m_state == PersistentObjectState.Subordinate) || m_dbPolicy.DeletedFlag || m_dbPolicy.ModifiedFlag); }
        }

        public void ForceModified()
        {
            // Only a policy in the InUse state is moved to InUseDirty; any other state is left as
            // it is.
            if (m_state == PersistentObjectState.InUse)
                m_state = PersistentObjectState.InUseDirty;
        }

        #endregion

        #region IPersistentObject Members

        public System.Collections.Generic.ICollection<IPersistentObject> GetReferencingObjects()
        {
            // Returns an empty array, so no other object is reported as referring to this policy.
            return new IPersistentObject[] { };
        }

        /// <summary>
        /// This methods write the changes to the policy to the database.
        /// </summary>
        public void UpdateDatabaseObject(AuditEventBatch auditEventBatch = null)
        {
            // A clean policy leaves the record and the audit batch untouched.
            if (Dirty == true)
            {
                // Update policy xml
                m_dbPolicy.ContentXml = ToXml();
                m_dbPolicy.Name = m_name;

                // Update all exemptions
                m_dbPolicy.Exemptions.Clear();
                // The record's exemptions are rebuilt from scratch from the current device types,
                // so exemptions removed in memory also disappear from the record.
                foreach (DeviceCategory category in m_deviceCategories)
                {
                    foreach (DeviceType deviceType in category.DeviceTypes)
                    {
                        foreach (Exemption exemption in deviceType.Exemptions)
                        {
                            // Each exemption is stored under its device DTO; the cast to Exemption
                            // is needed to reach Dto.
                            m_dbPolicy.Exemptions.Add(exemption.Dto.Device, exemption.Dto);
                        }
                    }
                }

                if (auditEventBatch != null)
                {
                    unchecked
                    {
                        // The audit target is "Default" for the default policy and the policy name
                        // otherwise, and the freshly serialized XML is sent as a secondary
                        // parameter.
                        auditEventBatch.Add(AuditAction.Updated, AuditTargetType.DeviceControlPolicy, m_isDefaultPolicy ? "Default" : m_name, 
                            AuditParameterType.None, "", AuditParameterFlags.SecondaryParameter, m_dbPolicy.ContentXml);
                    }
                }

                // Every write gets a new GUID correlation id, which replaces "FactoryDefault" or
                // the previous id.
                m_dbPolicy.CorrelationId = Guid.NewGuid().ToString();
                m_dbPolicy.ModifiedFlag = true;
                // Dirty becomes false, but Modified stays true because ModifiedFlag is now set on
                // the record.
                Clean();
            }
        }

        public void DatabaseObjectCommitted()
        {
            // Once committed, the state is no longer InUse, so ForceModified has no effect until
            // something else resets it.
            m_state = PersistentObjectState.Committed;
        }

        public void DatabaseObjectRollback()
        {
            // The rollback only changes the state; in-memory values are not restored from the
            // record.
            m_state = PersistentObjectState.RolledBack;
        }



        #endregion

        #region Fields

        /// <summary>
        /// One logger shared by all instances of this class.
        /// </summary>
        private readonly static ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private bool m_desktopAlert;
        private bool m_emailAlert;
        private bool m_scanningEnabled;
        private bool m_snmpAlert;
        private bool m_alertOnly;
        private string m_name = "";
        private string m_desktopAlertMessage = "";
        private ISessionRegistrar m_session;
        private IDeviceControlPolicyDto m_dbPolicy;
        private IDeviceCategoryCollection m_deviceCategories;
        /// <summary>
        /// A field initializer, so the collection already exists when SetToFactoryConfiguration
        /// clears it in the constructor.
        /// </summary>
        private MarkedStringCollection m_messagingEmailAddresses = new MarkedStringCollection();
        private DeviceControlScribe m_scribe = new DeviceControlScribe();
        /// <summary>
        /// Stays Initialising until the constructor picks InUse or InUseDirty.
        /// </summary>
        private PersistentObjectState m_state = PersistentObjectState.Initialising;
        private bool m_isDefaultPolicy;

        #endregion

    }

}
