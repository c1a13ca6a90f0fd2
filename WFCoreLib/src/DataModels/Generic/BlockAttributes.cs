/*
 * Nests two int-backed enums in an otherwise empty class, so callers name them through it, as in
 * BlockAttributes.BlockType.
 */
namespace WFCoreLib.DataModels.Generic
{
    public class BlockAttributes
    {
        // ############################################################################
        // ##                             Enums
        // ############################################################################

        #region enum BlockType
        public enum BlockType
        {
            /// <summary>
            /// Numbering starts at 1, so default(BlockType), which is 0, matches no named case, and
            /// Enum.IsDefined returns false for it; check an unset field before treating it as a
            /// block type.
            /// </summary>
            HeaderList = 1,
            HeaderGrid = 2,
            HeaderSelectionGrid = 3,
            HeaderReport = 4,

            DetailList = 5,
            DetailGrid = 6,
            DetailSelectionGrid = 7,
            DetailReport = 8,

            InfoListPopup = 9,
            InfoGridInline = 10,
            InfoReportPopup = 11,

            HeaderPopup = 12,
            DetailPopup = 13
        }
        #endregion


        #region enum ValidAction
        /// <summary>
        /// Action to take when specified block used for validation.
        /// </summary>
        public enum ValidAction
        {
            /// <summary>
            /// None is 0, so a ValidAction field that was never assigned reads as None.
            /// </summary>
            None = 0,
            WarningAction = 1,
            ErrorAction = 2
        }
        #endregion


    }
}
