using System.Collections.Generic;


namespace Evtenia.Management.Common.Dali
{
    /// <summary>
    /// Localised Event Description and Group Filter Treeview
    /// 
    /// The role of this object is to get the event descriptions and groupfilter
    /// treeview from the location document files based on the languageID.  and return a
    /// collection containing tuples (eventType and event Description) / 
    /// </summary>
    public interface ILocalisationDao
    {
        /// <summary>
        /// name: LocalisedItems
        /// Desc: pass in the LocalisationType (LeftPaneColumnHeaders, EventDescription, RightPaneColumnHeaders, RightPaneThresholdEditBoxTexts, LeftPaneColumnHeaders, LeftPaneReportTypeTreeView, LeftPaneClientFilterTreeView)
        ///       that need to be localised
        /// </summary>
        /// <returns>
        /// Type of IDictionary with a key value of int and a description
        /// </returns>
        IDictionary<int, string> LocalisedItems(int localisationType, string language);
    }
}
