namespace WFCoreLib.DataModels.Workflow
{
    /// <summary>
    /// Represents values for the <c>Action</c> property
    /// </summary>
    public enum DocumentActions
    {
        /// <summary>
        /// dllWorkflow.Constants.ROUTING_COMPLETED
        /// </summary>
        Approve = 1,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_BACK
        /// </summary>
        Back = 2,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_DISCARD
        /// </summary>
        Discard = 3,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_HOLD
        /// </summary>
        Hold = 4,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_ADHOC
        /// </summary>
        Adhoc = 5,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_RETURN_ORIG
        /// </summary>
        RetutntoOriginator = 6,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_START
        /// </summary>
        Start = 7,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_END
        /// </summary>
        End = 8,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_DELETED
        /// </summary>
        Delete = 9,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_RESUBMIT
        /// </summary>
        Resubmit = 10,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_RESUBMIT_PREV and ROUTING_BACK_PREV
        /// </summary>
        PreviousPosition = 11,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_REPLY
        /// </summary>
        Reply = 12,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_FORCE_COMMENT
        /// </summary>
        ForceComment = 13,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_ALLOW_DELETION
        /// </summary>
        AllowDeletionOfAttachments = 14,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_SPLIT_DOC
        /// </summary>
        SplitDocument = 15,

        /// <summary>
        /// dllWorkflow.Constants.ROUTING_NOTICATION_ATTACHMENT
        /// </summary>
        SendNotificatioWithAtachment = 16,
        /// <summary>
        /// Stops at 17, so RoutingAction values from 18 upward have no DocumentActions member, and
        /// casting one gives an unnamed value.
        /// </summary>
        AdhocOnReturn = 17
    }
}
