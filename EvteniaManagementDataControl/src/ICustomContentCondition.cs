using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Custom content condition class.
    /// </summary>
    [ComVisible(true)]
    [Guid("90E1460C-7592-48ae-BFDB-F9C2E7459C56")]
    public interface ICustomContentCondition : IContentCondition
    {
        #region Properties

        /// <summary>
        /// Custom content condition's expression collection
        /// </summary>
        IExpressionCollection Expressions { get; }

        /// <summary>
        /// Set trigger weight for given contentCondition
        /// Trigger weight is a value from 1 to 100, default value is 100,
        /// which means that need to meet all conditions to trigger the alert.
        /// </summary>
        int TriggerWeight { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Get the xml-formatted description of this custom content condition
        /// </summary>
        /// <returns>The xml string</returns>
        string ToXml();

        /// <summary>
        /// Exports xml data in a byte array with UTF-16 encoded ContentCondition Name
        /// </summary>
        /// <returns>Byte array</returns>
        byte[] ToXmlAsBytes();

        /// <summary>
        /// In cases where the Smart Suggestions content conditions need to be imported multiple times,
        /// there is no need to duplicate the complex expression parsing. If this method is used before
        /// import, imports will only take 20% of the time, but if the object is modified in any way,
        /// it cannot be used. This is not a fully-fledged copy - nothing can be read or modified in it.
        /// </summary>
        /// <returns>A shallow copy of this object - only Name and XML are filled.</returns>
        ICustomContentCondition CreateSurrogate();

        /// <summary>
        /// Copy method - copies everything from content condition into new content condition.
        /// </summary>
        /// <param name="nameOfCopyArg">Name of content condition</param>
        /// <returns>The new, identical copy object</returns>
        ICustomContentCondition Copy(string nameOfCopyArg);

        #endregion

    }
}
