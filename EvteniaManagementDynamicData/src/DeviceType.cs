/*
 * Named device type entity with a numeric id and a flag that the assembler copies from the parsed
 * visibleForDataControl value.
 */
namespace Evtenia.Management.DynamicData
{
    internal class DeviceType : NamedEntity, IDeviceType
    {
        public DeviceType(string name, int id)
            : base(name, id)
        {
        }

        #region IDeviceType implementation

        public bool VisibleForDataControl { get; set; }

        #endregion
    }
}
