/*
 * Checks CalculationFormulas.CalculateFormulas on a one-row block with the inputs Qty, Price,
 * Extra and Name, plus the calculated fields under test. The Calculate helpers add the calculated
 * fields after the inputs and put the input values on the row. They then wrap the block in a form
 * and recalculate. Each test reads its result back from the row with getKeyValue. The cases cover
 * precedence, unary minus, round, sqrt, if with comparisons, empty inputs, malformed formulas,
 * string joining and a failing formula followed by a working one.
 */
using System.Collections.ObjectModel;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.HelpersandExtensions;
using Xunit;

namespace WFMobile.Tests
{
    public class CalculationFormulasTests
    {
        /// <summary>
        /// Uses the same text for FieldCode, ColumnName and FieldDesc, so a reference like [Qty]
        /// and a row key like "Qty" match whichever property the calculator looks at; input fields
        /// leave CalcFormula null.
        /// </summary>
        private static BrivoNorFieldObject Field(string code, FieldAttributes.DataType type, string formula = null)
        {
            return new BrivoNorFieldObject { FieldCode = code, ColumnName = code, FieldDesc = code, FieldType = type, CalcFormula = formula };
        }

        private static brivoNorBlockRow Calculate(BrivoNorFieldObject calculated, params (string key, string value)[] values)
        {
            return Calculate(new[] { calculated }, values);
        }

        /// <summary>Stores the values the way TrxHelper.UpdateFieldValue does, then recalculates the block.</summary>
        private static brivoNorBlockRow Calculate(BrivoNorFieldObject[] calculated, params (string key, string value)[] values)
        {
            var block = new brivoNorBlockObject
            {
                Fields = new ObservableCollection<BrivoNorFieldObject>
                {
                    Field("Qty", FieldAttributes.DataType.dtDouble),
                    Field("Price", FieldAttributes.DataType.dtDouble),
                    Field("Extra", FieldAttributes.DataType.dtInteger),
                    Field("Name", FieldAttributes.DataType.dtString)
                },
                Rows = new ObservableCollection<brivoNorBlockRow> { new brivoNorBlockRow() }
            };
            // Calculated fields are appended in the order given, after the four inputs, so a later
            // formula can be checked to still run after an earlier one fails.
            foreach (var field in calculated)
            {
                block.Fields.Add(field);
            }
            var form = new BrivoNorFormObject { Blocks = new ObservableCollection<brivoNorBlockObject> { block } };
            // Values are stored by key on row 0 after the form is built, including an earlier
            // result such as Label="old" that the formula must replace.
            foreach (var (key, value) in values)
            {
                block.Rows[0].addKeyValue(key, value);
            }
            // The block's index in the form is passed with the row; with a single block it is 0.
            return CalculationFormulas.CalculateFormulas(block.Rows[0], form, form.Blocks.IndexOf(block));
        }

        /// <summary>
        /// With Qty=2, Price=4 and Extra=6: 2*4+6=14, 6+2*(4-1)=12, 2*-4=-8, and 4/3 rounded to two
        /// places is 1.33. if takes its second argument when the condition holds (2&gt;1 gives
        /// 4*10=40) and its third otherwise (2&lt;1 gives 0).
        /// </summary>
        [Theory]
        [InlineData("[Qty]*[Price]+[Extra]", "14")]
        [InlineData("[Extra]+[Qty]*([Price]-1)", "12")]
        [InlineData("[Qty]*-[Price]", "-8")]
        [InlineData("round([Price]/3,2)", "1.33")]
        [InlineData("sqrt([Qty]*[Qty]*[Price]*[Price])", "8")]
        [InlineData("if([Qty]>1,[Price]*10,0)", "40")]
        [InlineData("if([Qty]<1,[Price]*10,0)", "0")]
        [InlineData("if([Qty]>1,[Price]-10,0)", "-6")]
        [InlineData("if([Qty]<1,0,-[Price])", "-4")]
        [InlineData("if([Price]>2.5,1,2)", "1")]
        [InlineData("if([Qty]*[Price]>=8,1,2)", "1")]
        [InlineData("if([Qty]-[Price]<0,1,2)", "1")]
        public void NumericFormulasHonourPrecedenceFunctionsAndConditions(string formula, string expected)
        {
            var row = Calculate(Field("Total", FieldAttributes.DataType.dtDouble, formula),
                ("Qty", "2"), ("Price", "4"), ("Extra", "6"));

            // Results are compared as text, so a whole number such as 14 must come back with no
            // decimal part.
            Assert.Equal(expected, row.getKeyValue("Total"));
        }

        [Fact]
        public void EmptyNumericValuesCountAsZeroAndBadFormulasStoreZero()
        {
            // An empty Qty adds as zero, so 0+6=6. The unbalanced "([Qty]+1" cannot be evaluated,
            // and the field is then set to "0" rather than left unset.
            Assert.Equal("6", Calculate(Field("Total", FieldAttributes.DataType.dtDouble, "[Qty]+[Extra]"), ("Qty", ""), ("Extra", "6")).getKeyValue("Total"));
            Assert.Equal("0", Calculate(Field("Total", FieldAttributes.DataType.dtDouble, "([Qty]+1"), ("Qty", "2")).getKeyValue("Total"));
        }

        [Theory]
        [InlineData("Smith", "Mr Smith")]
        [InlineData("Clifford", "Mr Clifford")]
        public void StringFormulaConcatenatesValuesAndReplacesAnEarlierResult(string name, string expected)
        {
            // The quoted literal is joined to [Name], and the "old" Label already on the row must
            // be overwritten.
            var row = Calculate(Field("Label", FieldAttributes.DataType.dtString, "\"Mr \" + [Name]"),
                ("Name", name), ("Label", "old"));

            Assert.Equal(expected, row.getKeyValue("Label"));
        }

        [Fact]
        public void AFormulaThatFailsDoesNotStopTheFormulasAfterIt()
        {
            // Flag's if returns the unquoted words yes and no, so that formula fails; Label comes
            // after it and must still be calculated.
            var row = Calculate(new[]
                {
                    Field("Flag", FieldAttributes.DataType.dtString, "if([Qty]>1,yes,no)"),
                    Field("Label", FieldAttributes.DataType.dtString, "\"Mr \" + [Name]")
                },
                ("Qty", "2"), ("Name", "Smith"), ("Label", "old"));

            Assert.Equal("Mr Smith", row.getKeyValue("Label"));
        }
    }
}
