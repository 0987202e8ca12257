using System.Runtime.InteropServices;
using Evtenia.Management.Collections;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Data control policy interface. Allows adding rules and setting many other policy attributes
    /// </summary>
    [ComVisible(true)]
    [Guid("9CBC0A3D-6757-4bde-A67C-41B35EED0B1A")]
    public interface IDataControlPolicy
    {
        #region Properties

        /// <summary>
        /// Generate desktop alert property 
        /// </summary>
        bool DesktopAlert
        {
            get;
            set;
        }

        /// <summary>
        /// Desktop alert message for blocked rules property.
        /// Maximum Length 512 chars. Can be an empty string: "".
        /// </summary>
        string DesktopAlertMessageForBlocked
        {
            // Settings are stored in the policy XML, so length limits apply when the value is set,
            // not when it is written.
            get;
            set;
        }

        /// <summary>
        /// Desktop alert message for overridable rules property.
        /// Maximum Length 512 chars. Can be an empty string: "".
        /// </summary>
        string DesktopAlertMessageForOverridable
        {
            get;
            set;
        }

        /// <summary>
        /// Generate email alert property 
        /// </summary>
        bool EmailAlert
        {
            get;
            set;
        }

        /// <summary>
        /// Email addresses for data control email alert.
        /// </summary>
        IMarkedStringCollection MessagingEmailAddresses
        {
            // The collection has its own dirty flag, which the policy includes in its own.
            get;
        }

        /// <summary>
        /// Display list of matched rules in messages for blocked
        /// </summary>
        bool DisplayMatchedRulesInDesktopMessageBlocked
        {
            get;
            set;
        }

        /// <summary>
        /// Display list of matched rules in messages for overridable
        /// </summary>
        bool DisplayMatchedRulesInDesktopMessageOverridable
        {
            get;
            set;
        }

        /// <summary>
        /// Name property.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Scan emails property.
        /// </summary>
        bool ScanningEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Generate SNMP alert property.
        /// </summary>
        bool SnmpAlert
        {
            get;
            set;
        }

        /// <summary>
        /// List of rules property.
        /// </summary>
        IRuleCollection Rules
        { 
            // Only a getter is offered; rules change through the collection, whose dirty state the
            // policy also tracks.
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Serialises the current in-memory settings, not what is stored.
        /// </summary>
        string ToXml();

        /// <summary>
        /// Resets all settings and clears the rules and addresses. The name is left unchanged.
        /// </summary>
        void SetToFactoryConfiguration();

        /// <summary>
        /// Copy method - copies everything from policy into new policy.
        /// </summary>
        /// <param name="nameOfCopyArg">Name of policy</param>
        /// <returns>New instance of a policy - Evtenia default or a new one which is a copy of a policy from the Dali table</returns>
        IDataControlPolicy Copy(string nameOfCopyArg);

        #endregion
    }
}
