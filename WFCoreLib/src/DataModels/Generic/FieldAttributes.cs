/*
 * Nests two int-backed enums in an otherwise empty class, reached as FieldAttributes.ControlType
 * and FieldAttributes.DataType.
 */
namespace WFCoreLib.DataModels.Generic
{
    public class FieldAttributes
    {
        // ############################################################################
        // ##                             Enums
        // ############################################################################

        #region enum ControlType
        // ReSharper disable once InconsistentNaming
        public enum ControlType
        {
            /// <summary>
            /// Values run from 1 to 7 with no gaps, so the default value, 0, names no control.
            /// </summary>
            ctTextBox = 1,
            ctDropDown = 2,

            /// <summary>
            /// clWTCheckBox
            /// </summary>
            ctCheckBox = 3,

            ctDatePicker = 4,

            /// <summary>
            /// clWTMemo
            /// </summary>
            ctMemo = 5,

            /// <summary>
            /// clWTCalculated
            /// </summary>
            ctCalculated = 6,

            /// <summary>
            /// clWTFinder
            /// </summary>
            ctFinder = 7
        }
        #endregion


        #region enum DataType
        public enum DataType
        {
            /// <summary>
            /// Values skip 2, 4, 5 and 8, so casting such an int yields an unnamed DataType, and a
            /// switch over these cases sends it to its default branch.
            /// </summary>
            dtString = 1,
            dtDate = 3,
            dtDouble = 6,
            dtInteger = 7,
            dtBoolean = 9
        }
        #endregion
    }
}
