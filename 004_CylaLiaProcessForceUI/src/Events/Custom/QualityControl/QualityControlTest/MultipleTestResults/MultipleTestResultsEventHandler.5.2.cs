/*
 * Colors rows of a quality-control test results matrix by whether each row passes a user-chosen
 * check, and builds choose-from-list conditions limited to a property's reference codes. ColorRow
 * reads the row's values through GetDataTableValue and the filter from the form's user data
 * sources. It then either matches the row's reference code exactly or compares its numeric value
 * against one or two bounds using an operator. The condition builders call the matching list
 * methods, which read U_WordCode from each returned record, and turn the codes into one bracketed
 * OR group. Query failures reach the caller, and the item-property builder wraps them with its own
 * message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    internal class MultipleTestResultsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// rowNo is the matrix row number, while data-table reads use rowNo - 1, so matrix row 1
        /// maps to data-table index 0. A row with no InsCode, or with no RefCode while a
        /// reference-code filter is set, gets the fixed color below and is not checked.
        /// </summary>
        internal static void ColorRow(Form form, Matrix matrix, CommonSetting settings, DataTable dataTable, int rowNo)
        {
            // Flushing first pushes the matrix's current cells to its bound data, so the values
            // read below match what is on screen.
            matrix.FlushToDataSource();

            var refCodeSearchExpression = GetUserDataSourceValue(form, "RefCode");
            var isSearchExpressionNotEmpty = !string.IsNullOrEmpty(refCodeSearchExpression);
            var insCode = GetDataTableValue(form, "InsCode", rowNo - 1);
            var refCode = GetDataTableValue(form, "RefCode", rowNo - 1);

            if (string.IsNullOrWhiteSpace(insCode) || (isSearchExpressionNotEmpty && string.IsNullOrWhiteSpace(refCode)))
            {
                var defaultRowColor = 7403007;
                settings.SetRowBackColor(rowNo, defaultRowColor);
                return;
            }

            var isValueCorrect = false;
            int color;
            // A non-empty RefCode filter takes precedence, so the numeric fields are not read at
            // all and need not hold numbers.
            if (isSearchExpressionNotEmpty)
            {
                // This is an ordinal, case-sensitive comparison, so a filter of "abc" does not
                // match "ABC".
                isValueCorrect = refCode == refCodeSearchExpression;
            }
            else
            {
                var value = Convert.ToDouble(GetDataTableValue(form, "Value", rowNo - 1), CultureInfo.InvariantCulture);
                var conditionOperator = GetUserDataSourceValue(form, "Expression");
                var condition1 = Convert.ToDouble(GetUserDataSourceValue(form, "ValueFrom"), CultureInfo.InvariantCulture);
                var condition2 = Convert.ToDouble(GetUserDataSourceValue(form, "ValueTo"), CultureInfo.InvariantCulture);
                // Each operator compares the row value with ValueFrom, and only BT also uses
                // ValueTo. For GT with ValueFrom 5, a value of 7 passes (5 < 7) and a value of 5
                // fails. An operator not listed leaves isValueCorrect false, so the row is colored
                // as failing.
                switch (conditionOperator)
                {
                    // v1 <= value <= v2
                    case "BT":
                        isValueCorrect = condition1 <= value && value <= condition2;
                        break;
                    case "EQ":
                        isValueCorrect = condition1 == value;
                        break;
                    case "NE":
                        isValueCorrect = condition1 != value;
                        break;
                    case "GT":
                        isValueCorrect = condition1 < value;
                        break;
                    case "GE":
                        isValueCorrect = condition1 <= value;
                        break;
                    case "LT":
                        isValueCorrect = condition1 > value;
                        break;
                    case "LE":
                        isValueCorrect = condition1 >= value;
                        break;
                }
            }
            // Passing rows get the first color and failing rows get the second.
            color = isValueCorrect
                ? 10746566
                : 8623857;
            settings.SetRowBackColor(rowNo, color);
        }

        /// <summary>
        /// Reads a user data source's ValueEx, then releases the three COM wrappers in the finally
        /// block in reverse order of acquisition, even if reading the value throws.
        /// </summary>
        private static string GetUserDataSourceValue(Form form, string id)
        {
            DataSource formDataSources = form.DataSources;
            UserDataSources formUserDataSources = formDataSources.UserDataSources;
            UserDataSource source = formUserDataSources.Item(id);
            try
            {
                return source.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(source);
                Memory.ReleaseComObject(formUserDataSources);
                Memory.ReleaseComObject(formDataSources);
            }
        }

        /// <summary>
        /// Returns an empty Conditions when propertyCode is empty or has no reference codes.
        /// Otherwise the conditions form one OR group: for codes A, B, C the first opens two
        /// brackets, the middle one opens and closes one, and the last closes two, giving
        /// ((U_WordCode = A) OR (U_WordCode = B) OR (U_WordCode = C)). A single code both opens and
        /// closes two brackets.
        /// </summary>
        internal static Conditions GetTestResultsReferenceCodeConditions(Form form, string propertyCode)
        {
            if (string.IsNullOrEmpty(propertyCode))
            {
                return new Conditions();
            }

            var codes = GetTestPropertyReferenceCodes(propertyCode);
            if (codes.Count == 0)
            {
                return new Conditions();
            }

            Conditions conditions = new Conditions();
            for (int i = 0; i < codes.Count; i++)
            {
                Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                if (i == 0)
                {
                    condition.BracketOpenNum = 2;
                }
                condition.Alias = "U_WordCode";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = codes[i];
                condition.BracketCloseNum = 1;

                if (i == codes.Count - 1)
                {
                    condition.BracketCloseNum = 2;
                }
                else
                {
                    // The last condition gets no relationship because nothing follows it.
                    condition.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return conditions;
        }

        /// <summary>
        /// A failure during the query or the read is passed on to the caller, so it is not
        /// mistaken for a property with no reference codes.
        /// </summary>
        internal static List<string> GetTestPropertyReferenceCodes(string prpCode)
        {
            try
            {
                // The recordset is disposed when the using block ends, including on the early
                // return. Reading starts at the current record and advances once per record, so
                // the list holds one code per record in query order, duplicates included.
                using (var rs = new QualityControlBaseQueries().GetTestPropertyReferenceCodes("", prpCode))
                {
                    int recordCount = (int)rs.RecordCount;
                    if (recordCount == 0)
                    {
                        return new List<string>(1);
                    }

                    List<string> codes = new List<string>(1);

                    for (int i = 0; i < recordCount; i++)
                    {
                        // The cast assumes the field holds a string.
                        codes.Add((string)rs.Fields.Item("U_WordCode").Value);

                        rs.MoveNext();
                    }

                    return codes;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the same OR group as GetTestResultsReferenceCodeConditions, but from
        /// GetItemPropertiesReferenceCodes. Any exception, including a query failure, is rethrown
        /// wrapped in a new Exception whose InnerException holds the original.
        /// </summary>
        internal static Conditions GetItemPropertiesReferenceCodeConditions(Form form, string propertyCode)
        {
            try
            {
                if (string.IsNullOrEmpty(propertyCode))
                {
                    return new Conditions();
                }

                var codes = GetItemPropertiesReferenceCodes(propertyCode);
                if (codes.Count == 0)
                {
                    return new Conditions();
                }

                Conditions conditions = new Conditions();
                for (int i = 0; i < codes.Count; i++)
                {
                    Condition condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    if (i == 0)
                    {
                        condition.BracketOpenNum = 2;
                    }
                    condition.Alias = "U_WordCode";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = codes[i];
                    condition.BracketCloseNum = 1;

                    if (i == codes.Count - 1)
                    {
                        condition.BracketCloseNum = 2;
                    }
                    else
                    {
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                }
                return conditions;
            }
            catch (Exception ex)
            {
                throw new Exception("Creation of CFL conditions for Reference Codes has failed.", ex);
            }
        }

        /// <summary>
        /// Works like GetTestPropertyReferenceCodes but runs GetReferenceCodes. Failures likewise
        /// reach the caller.
        /// </summary>
        internal static List<string> GetItemPropertiesReferenceCodes(string prpCode)
        {
            try
            {
                // Uses the same reading pattern as GetTestPropertyReferenceCodes, with the same
                // empty first argument passed to the query.
                using (var rs = new QualityControlBaseQueries().GetReferenceCodes("", prpCode))
                {
                    int recordCount = (int)rs.RecordCount;
                    if (recordCount == 0)
                    {
                        return new List<string>();
                    }

                    List<string> codes = new List<string>();

                    for (int i = 0; i < recordCount; i++)
                    {
                        codes.Add((string)rs.Fields.Item("U_WordCode").Value);

                        rs.MoveNext();
                    }

                    return codes;
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
