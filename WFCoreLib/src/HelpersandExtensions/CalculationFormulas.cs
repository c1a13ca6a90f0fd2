/*
 * Calculates the formula fields of one row of a form block and writes the results back into that
 * row. CalculateFormulas first gathers the block's formulas, replacing each "[FieldCode]" token
 * with that field's current row value. Only after that does it evaluate and store them, so each
 * formula sees the row as it was before this call. CalcFormula then routes each formula: text
 * starting with "if" goes to DoConditionalExpression, number fields go to EvaluateExpression, and
 * text fields go to EvaluateString. EvaluateExpression works recursively: it splits at the
 * loosest-binding operator outside parentheses and evaluates both halves.
 */
using WFCoreLib.DataModels.Generic;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace WFCoreLib.HelpersandExtensions
{
    public static class CalculationFormulas
    {
        #region Expression evaluation

        private static Dictionary<string, string> m_Primatives;

        /// <summary>
        /// A smaller value binds more loosely and makes a better split point, so the parser keeps
        /// the smallest value it sees outside parentheses. None means no operator was found, and
        /// Unary serves only as the threshold below which one was.
        /// </summary>
        private enum Precedence
        {
            None = 11,
            Unary = 10,
            Power = 9,
            Times = 8,
            Div = 7,
            Modulus = 6,
            Plus = 5
        }

        /// <summary>
        /// Returns the value of an expression made of numbers, + - * / % ^, parentheses and the
        /// functions sin, cos, tan, sqrt, factorial and round. Each call scans once for the loosest
        /// top-level operator, splits there and recurses into both sides. If there is no such
        /// operator, it peels outer parentheses, a leading sign or a function call, and finally
        /// parses a plain unsigned number. Malformed input such as "(1+2" or "abc" throws
        /// FormatException.
        /// </summary>
        private static double EvaluateExpression(string expression)
        {
            int result_precedence_location = 0;
            int parenthesis_level;
            Precedence result_precedence;
            int i;
            bool function_argument = false;
            string ch;
            bool last_char_was_operator;
            string function;
            string function_expression;
            int first_paren;
            int num_chars;

            // Remove spaces.
            string expr = expression.Replace(" ", "");
            // Brackets are dropped, so a field token left unreplaced, such as "[Qty]", becomes
            // "Qty" and later fails the number parse.
            expr = expr.Replace("[", "").Replace("]", "");

            // See how long the expression is.
            num_chars = expr.Length;

            // If the string is empty, return 0.
            if (num_chars == 0)
            {
                // An empty side of a split evaluates to 0, so "5+" gives 5 and "*3" gives 0*3 = 0.
                return 0;
            }

            // Parse the string.
            parenthesis_level = 0;
            // Starting as true makes a leading + or - count as a sign rather than a binary
            // operator, which leaves it for the unary branches below.
            last_char_was_operator = true;
            result_precedence = Precedence.None;
            for (i = 0; i < num_chars; i++)
            {
                ch = expr.Substring(i, 1);
                function_argument = false;

                // Ignore and/or skip spaces.
                if (ch == " ")
                {
                }
                else if (ch == "(")
                {
                    // Increase parenthesis level.
                    parenthesis_level++;
                    function_argument = true;
                }
                else if (ch == ")")
                {
                    // Decrease parenthesis level.
                    parenthesis_level--;
                    function_argument = false;
                    if (parenthesis_level < 0)
                    {
                        throw new FormatException(
                            "Too many close parentheses in '" + expression + "'");
                    }
                }
                else if (parenthesis_level == 0)
                {
                    // We only care about operators outside of parentheses.
                    if (ch == "^" || ch == "*" || ch == "/" || ch == "\\" ||
                        ch == "%" || ch == "+" || ch == "-")
                    {
                        function_argument = true;

                        // Split here if this operator is a better split point.
                        switch (ch)
                        {
                            case "^":
                                // Because the test uses >=, a later operator of equal precedence
                                // replaces an earlier one, so the split falls at the rightmost of
                                // the loosest operators. For example, "8-3-2" splits into "8-3"
                                // and "2", giving 3. Modulus is looser than Times, so "7*3%4"
                                // splits at "%" and gives 21 % 4 = 1.
                                if (result_precedence >= Precedence.Power)
                                {
                                    result_precedence = Precedence.Power;
                                    result_precedence_location = i;
                                }
                                break;
                            case "*":
                            case "/":
                                if (result_precedence >= Precedence.Times)
                                {
                                    result_precedence = Precedence.Times;
                                    result_precedence_location = i;
                                }
                                break;
                            case "%":
                                if (result_precedence >= Precedence.Modulus)
                                {
                                    result_precedence = Precedence.Modulus;
                                    result_precedence_location = i;
                                }
                                break;
                            case "+":
                            case "-":
                                // A + or - that directly follows "(" or another operator is a
                                // sign, not a split point. For example, "2*-3" splits only at "*",
                                // and the right side "-3" is negated further down.
                                if (!last_char_was_operator && result_precedence >= Precedence.Plus)
                                {
                                    result_precedence = Precedence.Plus;
                                    result_precedence_location = i;
                                }
                                break;
                        }
                    }
                }

                // Opening parentheses and operators set this flag to true, and every other
                // character clears it; the sign test above reads it on the next character.
                last_char_was_operator = function_argument;
            }

            // See if we found anything.
            if (parenthesis_level != 0)
            {
                // The parenthesis count is wrong.
                throw new FormatException(
                    "Missing close parenthesis in '" + expression + "'");
            }
            else if (result_precedence < Precedence.Unary)
            {
                // We found an operator. Evaluate it.
                string lhs = expr.Substring(0, result_precedence_location);
                string rhs = expr.Substring(result_precedence_location + 1);
                // Both halves are parsed again by the same rules. As usual for double, division by
                // zero gives infinity or NaN rather than an exception.
                switch (expr.Substring(result_precedence_location, 1))
                {
                    case "^":
                        return Math.Pow(EvaluateExpression(lhs), EvaluateExpression(rhs));
                    case "*":
                        return EvaluateExpression(lhs) * EvaluateExpression(rhs);
                    case "/":
                        return EvaluateExpression(lhs) / EvaluateExpression(rhs);
                    case "%":
                        return EvaluateExpression(lhs) % EvaluateExpression(rhs);
                    case "+":
                        return EvaluateExpression(lhs) + EvaluateExpression(rhs);
                    case "-":
                        return EvaluateExpression(lhs) - EvaluateExpression(rhs);
                }
            }
            else if (expr.StartsWith("(") && expr.EndsWith(")"))
            {
                // This expression is fully parenthesized.
                // Remove the parentheses and evaluate.
                return EvaluateExpression(expr.Substring(1, num_chars - 2));
            }
            else if (expr.StartsWith("-"))
            {
                // This is a negated value.
                return -EvaluateExpression(expr.Substring(1));
            }
            else if (expr.StartsWith("+"))
            {
                // This is just a value. Return it.
                return EvaluateExpression(expr.Substring(1));
            }
            else if (num_chars > 5 && expr.EndsWith(")"))
            {
                // See if this is a function call.
                first_paren = expr.IndexOf("(");
                // The length test above needs more than five characters, which "sin(1)" meets. The
                // function name is matched case-insensitively, and an unknown name falls through
                // to the number parse and throws FormatException.
                if (first_paren > 0)
                {
                    // This looks like a function call.
                    function = expr.Substring(0, first_paren);

                    // Get this function's arguments.
                    function_expression = expr.Substring(first_paren + 1,
                        num_chars - first_paren - 2);
                    switch (function.ToLower())
                    {
                        case "sin":
                            return Math.Sin(EvaluateExpression(function_expression));
                        case "cos":
                            return Math.Cos(EvaluateExpression(function_expression));
                        case "tan":
                            return Math.Tan(EvaluateExpression(function_expression));
                        case "sqrt":
                            return Math.Sqrt(EvaluateExpression(function_expression));
                        case "factorial":
                            return Factorial(EvaluateExpression(function_expression));
                        case "round":
                            // round takes its precision from after the last comma. For
                            // "round(2.345,2)", the arguments are "2.345,2", the value part is
                            // "2.345" and the digits are "2". Math.Round rounds midpoints to even
                            // by default, so round(2.5,0) gives 2. Without a comma, LastIndexOf
                            // returns -1 and Substring throws.
                            String valueExpression = function_expression.Substring(0,
                                function_expression.LastIndexOf(","));
                            String numDec = function_expression
                                .Substring(function_expression.LastIndexOf(","),
                                    (function_expression.Length - valueExpression.Length))
                                .Replace(",", "");
                            double value = EvaluateExpression(valueExpression);
                            int decimals = Convert.ToInt32(numDec);
                            return Math.Round(value, decimals);
                    }
                }
            }

            // If we get here, we could not parse the
            // expression. Make sure it's a numeric constant
            // but not a numeric floating point value. For
            // those, no floating-point operators [*-+/^]
            // will be found and the code above will not detect them.
            // So it's okay to convert the constant into a Double
            // value here.
            try
            {
                // Only digits and a decimal point are accepted, read with the invariant culture.
                // No sign, group separator or exponent is allowed, so "1e3" and "1,000" fail, and
                // any failure is rethrown naming the whole expression.
                return double.Parse(expr,
                    NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new FormatException(
                    "Error evaluating '" + expression + "' as a constant.");
            }
        }

        // Return the factorial of value.
        private static double Factorial(double value)
        {
            // Make sure value is an integer.
            if ((long) value != value)
            {
                throw new ArgumentException(
                    "Parameter to Factorial function must be an integer in Factorial(" + value + ")");
            }

            // Calculate value!
            double result = 1;
            // Zero and negative integers skip the loop and return 1. The product exceeds the
            // double range after 170, so factorial(171) returns infinity.
            for (int i = 2; i <= value; i++)
            {
                result *= i;
            }

            return result;
        }

        #region IF ELSE Excel Formula

        /// <summary>
        /// Handles "if(condition,then,else)" by taking the text between the first "(" and the final
        /// ")", splitting it at commas outside nested parentheses and returning the chosen branch.
        /// For "if(5&gt;2,3*2,0)", the parts are "5&gt;2", "3*2" and "0", the condition holds, and
        /// "6" is returned. Both branches are evaluated as numbers before the test, so a
        /// non-numeric branch throws even when unused. As a result, a text field with a conditional
        /// can only produce numbers.
        /// </summary>
        private static string DoConditionalExpression(FormulaData formulaData)
        {
            string expression = formulaData.calcFormulaReplaced;
            int NumChars = expression.Length;
            string preparedString = "";
            // If the text does not end in ")" or has nothing before its first "(", preparedString
            // stays empty, no parts are collected, and farrParts[1] below throws
            // ArgumentOutOfRangeException.
            if (NumChars > 5 && expression.EndsWith(")"))
            {
                int first_paren = expression.IndexOf("(");
                if (first_paren > 0)
                {
                    preparedString = expression.Substring(first_paren + 1,
                            NumChars - first_paren - 2);
                }
            }
            List<string> farrParts = new List<string>();
            char[] nNoParams = preparedString.ToCharArray();
            int nParamAdd = 0, nStartParam = 0, nLenParam = 0;
            foreach (char item in nNoParams)
            {
                // nParamAdd tracks nesting depth and nLenParam the current index, so the comma
                // inside a branch such as "round(x,2)" does not split the arguments.
                if (item == '(')
                {
                    nParamAdd++;
                }
                if (item == ')')
                {
                    nParamAdd--;
                }
                if (item == ',' && nParamAdd == 0)
                {
                    farrParts.Add(preparedString.Substring(nStartParam, nLenParam - nStartParam));
                    nStartParam = nLenParam + 1;
                }
                nLenParam++;
            }
            // Adds the text after the last top-level comma; with fewer than three parts, the
            // indexing below throws.
            if (nStartParam < nLenParam)
            {
                farrParts.Add(preparedString.Substring(nStartParam, nLenParam - nStartParam));
            }

            farrParts[1] = EvaluateExpression(farrParts[1]).ToString();
            farrParts[2] = EvaluateExpression(farrParts[2]).ToString();

            // Stripping quotes, brackets and spaces lets a text test such as "'Yes' = Yes" compare
            // the bare words Yes and Yes.
            farrParts[0] = farrParts[0].Replace("[", "")
                .Replace("]", "")
                .Replace("'", "")
                .Replace(" ", "")
                .Replace("\"", "");

            // Capturing groups make Regex.Split keep each matched operator as its own element, so
            // "5>=2" becomes {"5", ">=", "2"}. Two-character operators are listed first so that
            // ">=" is not split at ">" alone.
            String pattern = @"(=>)|(=<)|(<=)|(>=)|(=)|(>)|(<)";

            if (EvaluateCondition(Regex.Split(farrParts[0], pattern)))
            {
                return double.Parse(farrParts[1],
                    NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
                    CultureInfo.InvariantCulture).ToString();
            }

            return double.Parse(farrParts[2],
                NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign,
                CultureInfo.InvariantCulture).ToString();
        }

        /// <summary>
        /// Expects {left, operator, right}; a condition with no operator has fewer parts and
        /// throws. When both sides are numbers or arithmetic on numbers, they are evaluated and
        /// compared as numbers. Otherwise they are compared as case-sensitive text, where only "="
        /// can be true.
        /// </summary>
        private static bool EvaluateCondition(string[] condition)
        {
            if (DigitsOnly(condition[0]) && DigitsOnly(condition[2]))
            {
                double first = EvaluateExpression(condition[0]);
                double third = EvaluateExpression(condition[2]);
                // "=>" and "=<" are accepted as reversed spellings of ">=" and "<="; any operator
                // not listed here yields false.
                switch (condition[1])
                {
                    case "=":
                        if (first == third)
                        {
                            return true;
                        }
                        return false;
                    case ">":
                        if (first > third)
                        {
                            return true;
                        }
                        return false;
                    case "<":
                        if (first < third)
                        {
                            return true;
                        }
                        return false;
                    case ">=":
                        if (first >= third)
                        {
                            return true;
                        }
                        return false;
                    case "=>":
                        if (first >= third)
                        {
                            return true;
                        }
                        return false;
                    case "<=":
                        if (first <= third)
                        {
                            return true;
                        }
                        return false;
                    case "=<":
                        if (first <= third)
                        {
                            return true;
                        }
                        return false;
                }
            }
            else
            {
                String first = condition[0];
                String third = condition[2];

                if (condition[1] == "=")
                {
                    if (first == third)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Digits, the decimal point, brackets and the operators + - * ^ % pass this check, so
        /// "2.5" and "2*4-1" count as numbers. '/' fails it, so a date such as "2024/05/01" still
        /// compares as text. An empty string passes and evaluates to 0.
        /// </summary>
        private static bool DigitsOnly(string s)
        {
            foreach (char c in s)
            {
                if ((c < '0' || c > '9') && ".()+-*^%".IndexOf(c) < 0)
                    return false;
            }

            return true;
        }

        #endregion
        /// <summary>
        /// The "if" test runs first and is case-sensitive, so a conditional is handled the same way
        /// for every field type. It reads the formula as written, so a field value containing "if"
        /// does not make a formula conditional.
        /// </summary>
        private static string CalcFormula(FormulaData formulaData)
        {
            if (formulaData.calcFormula.TrimStart().StartsWith("if"))
            {
                return DoConditionalExpression(formulaData);
            }
            // Only dtDouble formulas are evaluated as arithmetic; every other type, dtInteger
            // included, gets text handling.
            if (formulaData.FieldType == FieldAttributes.DataType.dtDouble)
            {
                return EvaluateExpression(formulaData.calcFormulaReplaced).ToString();
            }
            return EvaluateString(formulaData.calcFormulaReplaced);
        }

        /// <summary>
        /// Joins text pieces by deleting " + ", any other "+", brackets and double quotes. For
        /// example, "Mr " + [Name] with Name set to John becomes Mr John, and "1+2" becomes "12".
        /// Plus signs and double quotes inside substituted values are removed as well.
        /// </summary>
        private static string EvaluateString(string formula)
        {
            return formula.Replace(" + ", "")
                .Replace("+", "")
                .Replace("[", "")
                .Replace("]", "")
                .Replace("\"", "");
        }

        /// <summary>
        /// Holds one formula being calculated. calcFormula is the text as configured, and
        /// calcFormulaReplaced is the same text with each [FieldCode] token replaced by a row
        /// value. FormulaDataFields records each substituted field with the value used.
        /// </summary>
        private class FormulaData
        {
            public string ColumnName;
            public string FieldDesc;
            public string FieldCode;
            public string calcFormula;
            public string calcFormulaReplaced;
            public FieldAttributes.DataType FieldType;

            public List<FormulaDataFields> FormulaDataFields = new List<FormulaDataFields>();
        }

        private class FormulaDataFields
        {
            public string FieldCode;
            public string FieldValue;
            public FieldAttributes.DataType FieldType;
        }

        #region Formula calculation

        /// <summary>
        /// Evaluates every formula of block blocknumber against blockrow and stores each result in
        /// result. The key is the field's ColumnName, or FieldDesc when ColumnName is null or
        /// empty. Because all substitution finishes before any result is stored, a formula that
        /// refers to another calculated field uses that field's value from before this call.
        /// </summary>
        public static brivoNorBlockRow CalculateFormulas(brivoNorBlockRow blockrow,
            BrivoNorFormObject brivoNorFormObject, int blocknumber)
        {
            brivoNorBlockRow result = blockrow;

            List<FormulaData> lstFormulaData = new List<FormulaData>();

            try
            {
                foreach (BrivoNorFieldObject field in brivoNorFormObject.Blocks[blocknumber].Fields.Where(item =>
                        item.CalcFormula != null))
                {
                    FormulaData lFormulaData = new FormulaData();
                    lFormulaData.calcFormula = field.CalcFormula;
                    lFormulaData.calcFormulaReplaced = field.CalcFormula;
                    lFormulaData.ColumnName = field.ColumnName;
                    lFormulaData.FieldCode = field.FieldCode;
                    lFormulaData.FieldDesc = field.FieldDesc;
                    lFormulaData.FieldType = field.FieldType;

                    // Tokens are looked up across every block of the form, not only the one being
                    // calculated. Values are read by ColumnName, or by FieldDesc when ColumnName
                    // is null.
                    foreach (brivoNorBlockObject block in brivoNorFormObject.Blocks)
                    {
                        foreach (BrivoNorFieldObject fields in block.Fields)
                        {
                            String KeyValue;
                            if (fields.ColumnName != null)
                            {
                                KeyValue = result.getKeyValue(fields.ColumnName);
                            }
                            else
                            {
                                KeyValue = result.getKeyValue(fields.FieldDesc);
                            }
                            if (fields.FieldType == FieldAttributes.DataType.dtDouble ||
                                fields.FieldType == FieldAttributes.DataType.dtInteger)
                            {
                                // A blank number becomes "0" so arithmetic on an empty field still
                                // evaluates. For these types, a null value makes Trim throw, which
                                // ends collection through the catch below.
                                if (KeyValue.Trim() == "")
                                {
                                    KeyValue = "0";
                                }
                            }
                            // Every occurrence of the token is replaced by the raw value text,
                            // which is then parsed as part of the formula.
                            if (lFormulaData.calcFormulaReplaced.Contains("[" + fields.FieldCode + "]"))
                            {
                                lFormulaData.calcFormulaReplaced = lFormulaData.calcFormulaReplaced
                                    .Replace("[" + fields.FieldCode + "]", KeyValue);
                                lFormulaData.FormulaDataFields.Add(new FormulaDataFields()
                                {
                                    FieldCode = fields.FieldCode,
                                    FieldValue = KeyValue,
                                    FieldType = fields.FieldType
                                });
                            }
                        }
                    }
                    lstFormulaData.Add(lFormulaData);
                }
            }
            catch (Exception)
            {
            }

            // An exception while collecting stops collection, and the formulas gathered so far are
            // still calculated here. Only dtDouble and dtString results are written; other types
            // are skipped. A formula that fails to evaluate does not stop the ones after it.
            try
            {
                foreach (FormulaData lFormulaData in lstFormulaData)
                {
                    if (lFormulaData.FieldType == FieldAttributes.DataType.dtDouble)
                    {
                        double formulaValue = 0;
                        try
                        {
                            formulaValue = Convert.ToDouble(CalcFormula(lFormulaData));
                        }
                        catch (Exception)
                        {
                            formulaValue = 0;
                        }
                        String key;
                        if (String.IsNullOrEmpty(lFormulaData.ColumnName))
                        {
                            key = lFormulaData.FieldDesc;
                        }
                        else
                        {
                            key = lFormulaData.ColumnName;
                        }
                        // A null from checkKeyValue means the row has no entry for this key yet,
                        // so one is added; otherwise the existing value is overwritten.
                        if (result.checkKeyValue(key) == null)
                        {
                            result.addKeyValue(key, formulaValue.ToString(), false);
                        }
                        else
                        {
                            result.replaceKeyValue(key, formulaValue.ToString(), false);
                        }
                    }
                    else if (lFormulaData.FieldType == FieldAttributes.DataType.dtString)
                    {
                        string formulaValue;
                        try
                        {
                            formulaValue = CalcFormula(lFormulaData);
                        }
                        catch (Exception)
                        {
                            // Any evaluation failure stores an empty text, and later formulas are
                            // still written.
                            formulaValue = "";
                        }
                        string key;
                        if (String.IsNullOrEmpty(lFormulaData.ColumnName))
                        {
                            key = lFormulaData.FieldDesc;
                        }
                        else
                        {
                            key = lFormulaData.ColumnName;
                        }
                        if (result.checkKeyValue(key) == null)
                        {
                            result.addKeyValue(key, formulaValue, false);
                        }
                        else
                        {
                            result.replaceKeyValue(key, formulaValue, false);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        #endregion
    }

    #endregion
}
