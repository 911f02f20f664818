/*
 * Collects the reference word codes tied to a test property or an item property and, for item
 * properties, turns them into CFL conditions. Each list method runs a query, reads the U_WordCode
 * field of every row into a list and disposes the record set. The conditions method calls the
 * item-property list method and joins one equality condition per code with OR inside an extra pair
 * of brackets.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Queries.QualityControl;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        #region EvCFL
        //EvTestPropertyList
        internal static List<string> GetTestPropertyReferenceCodes(string prpCode)
        {
            // A query error is passed on to the caller, so it is not mistaken for a property with
            // no reference codes.
            try
            {
                // The using block disposes the record set on every return path, including the
                // early empty return.
                using (var wordCDS = new QualityControlBaseQueries().GetTestPropertyReferenceCodes("", prpCode))
                {
                    int recCnt = wordCDS.RecordCount;

                    // No rows gives an empty list rather than null, so callers can test Count
                    // directly.
                    if (recCnt == 0) return new List<string>(1);

                    var wordCodes = new List<string>(1);
                    for (int i = 0; i < recCnt; i++)
                    {
                        wordCodes.Add(wordCDS.Fields.Item("U_WordCode").Value);
                        // MoveNext must follow each read; without it the loop would add the first
                        // row's code recCnt times.
                        wordCDS.MoveNext();
                    }
                    return wordCodes;
                }
            }
            catch
            {
                throw;
            }
        }
        #region EvItemPropertyList

        /// <summary>
        /// Set conditions for item properties list.
        /// </summary>
        internal static Conditions GetItemPropertiesReferenceCodeConditions(Form form, string propertyCode)
        {
            try
            {
                // A missing property code skips the query and returns an empty Conditions object,
                // as does a property with no codes below.
                if (string.IsNullOrEmpty(propertyCode))
                {
                    return new Conditions();
                }

                var wordCodes = GetItemPropertiesReferenceCodes(propertyCode);

                if (wordCodes.Count == 0)
                {
                    return new Conditions();
                }

                var wordCodeCondition = new Conditions();
                for (int i = 0; i < wordCodes.Count; i++)
                {
                    Condition cflCondition;
                    cflCondition = wordCodeCondition.Add();
                    // Each condition opens and closes one bracket of its own; the first gets an
                    // extra opening one and the last an extra closing one, so codes A and B give
                    // ((U_WordCode = A) OR (U_WordCode = B)). A single code carries both extras:
                    // ((U_WordCode = A)).
                    cflCondition.BracketOpenNum = 1;

                    if (i == 0)
                    {
                        /*
                         * to get ")) which we need in result to be inserted to query 
                         */
                        cflCondition.BracketOpenNum += 1;
                    }

                    cflCondition.Alias = "U_WordCode";
                    cflCondition.Operation = BoConditionOperation.co_EQUAL;
                    cflCondition.CondVal = wordCodes[i];
                    cflCondition.BracketCloseNum = 1;

                    if (i == wordCodes.Count - 1)
                    {
                        cflCondition.BracketCloseNum += 1;
                    }
                    else
                    {
                        // Every condition except the last is linked to the next by OR, so a row
                        // matches if its word code equals any listed code.
                        cflCondition.Relationship = BoConditionRelationship.cr_OR;
                    }
                }
                return wordCodeCondition;
            }
            catch (System.Exception ex)
            {
                // Any failure, including a query error passed on by the list method, is rethrown
                // with this message and the original as inner exception.
                throw new System.Exception("Creation of CFL conditions for Reference Codes has failed.", ex);
            }
        }

        /// <summary>
        /// Gets item properties reference code.
        /// </summary>
        /// <param name="prpCode">The property code.</param>
        /// <returns>List of item properties reference codes</returns>
        internal static List<string> GetItemPropertiesReferenceCodes(string prpCode)
        {
            // Errors are passed on to the caller, so a failed query is not mistaken for a property
            // with no reference codes.
            try
            {
                using (var wordCDS = new QualityControlBaseQueries().GetReferenceCodes("", prpCode))
                {
                    int recCnt = wordCDS.RecordCount;

                    if (recCnt == 0)
                    {
                        return new List<string>();
                    }

                    var wordCodes = new List<string>();
                    for (int i = 0; i < recCnt; i++)
                    {
                        // Reading then moving on row by row keeps the list in the order the query
                        // returns.
                        wordCodes.Add(wordCDS.Fields.Item("U_WordCode").Value);
                        wordCDS.MoveNext();
                    }
                    return wordCodes;
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion EvItemPropertyList

        #endregion EvCFL
    }
}
