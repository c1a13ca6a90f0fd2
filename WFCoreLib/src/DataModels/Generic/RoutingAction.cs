namespace WFCoreLib.DataModels.Generic
{
    /// <summary>
    /// Zero is aUnRouted, the default for an unset value.
    /// </summary>
    public enum RoutingAction
    {
        aUnRouted = 0,
        /// <summary>
        /// Values 1 to 12 share their numbers with the matching DocumentActions members, so
        /// renumbering either enum breaks that match.
        /// </summary>
        aApprove = 1,
        aBack = 2,
        aDiscard = 3,
        aHold = 4,
        aAddHoc = 5,
        aReturnOriginator = 6,
        aStart = 7,
        aEnd = 8,
        aDelete = 9,
        aResubmit = 10,
        aResubmitPrevPos = 11,
        aReply = 12,

        /// <summary>
        /// Comment must be completed
        /// </summary>
        aForceComment = 13,
        /// <summary>
        /// Values from 13 onward mix routing steps with rules such as forced comments and
        /// attachments.
        /// </summary>
        aAllowDelAttach = 14,
        aSplitDocument = 15,
        aSendNotificationAttachments = 16,

        /// <summary>
        /// Not Used - Include Originator in Adhoc on Return
        /// </summary>
        aAdhocOnReturn = 17,

        /// <summary>
        /// Numbers are fixed by position in the list; insert new members only at the end with the
        /// next free value.
        /// </summary>
        aForceAttachment = 18,

        /// <summary>
        /// Indicates to client that this is a template
        /// </summary>
        aTemplate = 19,

        /// <summary>
        /// Comment must be completed when returning to Originator.
        /// </summary>
        aForceCommentWhenReturningToOriginator = 20,

        /// <summary>
        /// Comment must be completed when replying from adhoc.
        /// </summary>
        aForceCommentWhenReplyingFromadhoc = 21,

        /// <summary>
        /// Comment must be completed when resubmitting document to the originator.
        /// </summary>
        aForceCommentWhenResubmitting = 22,

        /// <summary>
        /// Comment must be completed when resubmitting document to the previous position.
        /// </summary>
        aForceCommentWhenResubmittingToPreviousPos = 23,

        /// <summary>
        /// Comment must be completed when returning to the previous position.
        /// </summary>
        aForceCommentWhenSendingBack = 24,

        /// <summary>
        /// Comment must be completed when approving document.
        /// </summary>
        aForceCommentWhenApproving = 25,

        /// <summary>
        /// Comment must be completed when threading an adhoc rout.
        /// </summary>
        aForceCommentOnAdhoc = 26,
        /// <summary>
        /// Signature needs to be set.
        /// </summary>
        aForceSignature = 27
    }
}
