namespace Evtenia.Management.Sddma
{
    /// <summary>
    /// Encapsulates SDDM specific product line data, which the sddma grew
    /// from collecting groups by the interpretation of product lines.
    /// </summary>
    /// <remarks>
    /// This class is used to complete removal of virtual product line handling from the sddma to the sddms.
    /// In this transition phase the sddma creates product line data needed to continue to remove empty
    /// product line tabs from subscription policies and rule sets views.
    /// </remarks>
    internal class ProductLineData
    {
        private VisualGroup visualGroup;
        private SubscriptionGroup subscriptionGroup;

        /// <summary>
        /// Creates a <see cref="ProductLineData"/> instance with passed visual and subscription groups.
        /// </summary>
        /// <remarks>
        /// Should be done by sddm.
        /// </remarks>
        /// <param name="vg">The visual group.</param>
        /// <param name="sg">The subscription group.</param>
        public ProductLineData(VisualGroup vg, SubscriptionGroup sg)
        {
            // The constructor does no null check, so either group may be null and callers reading
            // these properties must allow for that.
            this.VisualGroup = vg;
            this.SubscriptionGroup = sg;
        }

        /// <summary>
        /// Gets and sets the visual group.
        /// </summary>
        /// <remarks>
        /// Should be done by sddm.
        /// </remarks>
        /// <value>
        /// The visual group.
        /// </value>
        public VisualGroup VisualGroup
        {
            // Plain field access with no copy, so callers share the same group instances that were
            // passed in.
            get { return visualGroup; }
            set { visualGroup = value; }
        }

        /// <summary>
        /// Gets and sets the subscription group.
        /// </summary>
        /// <remarks>
        /// Should be done by sddm.
        /// </remarks>
        /// <value>
        /// The subscription group.
        /// </value>
        public SubscriptionGroup SubscriptionGroup
        {
            get { return subscriptionGroup; }
            set { subscriptionGroup = value; }
        }
    }
}
