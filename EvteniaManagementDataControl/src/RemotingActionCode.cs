namespace Evtenia.Management.DataControl
{
    /// <summary>
    /// Action codes recorded as the target sub-type of a policy's audit event. Like the policy persisters,
    /// which record the policy type there, a data control policy records the number of its policy type.
    /// </summary>
    internal enum RemotingActionCode
    {
        /// <summary>A data control policy was created or updated.</summary>
        MC_CREATE_UPDATE_CONTROL_POLICY = PolicyType.DataControl
    }
}
