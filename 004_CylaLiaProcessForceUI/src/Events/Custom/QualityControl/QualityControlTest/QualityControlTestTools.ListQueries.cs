using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.API.Queries.TechnologyQueries;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// Returns the list of Manufacturing Order Operation DocEntries used by the specified Series and Item Code combination.
        /// </summary>
        /// <param name="series">The series for which the valid Manufacturing Order Operation DocEntries will be generated.</param>
        /// <param name="itemCode">The item code for which valid Manufacturing Order Operation DocEntries will be returned.</param>
        internal static List<int> GetManufacturingOrderOperationDocEntries(int series, string itemCode)
        {
            List<int> validDocEntries = new List<int>();
            // A series of zero or less, or a null or empty item code, yields an empty list without
            // querying the database.
            if (series <= 0 || String.IsNullOrEmpty(itemCode))
            {
                return validDocEntries;
            }
            try
            {
                // The using block disposes the recordset on every return and on any exception.
                using (CTRecordset recordset = new BaseTechnologyQueries().GetManufacturingOrderOperationDocEntries("", series, itemCode))
                {
                    int recordCount = recordset.RecordCount;
                    if (recordCount == 0)
                    {
                        return validDocEntries;
                    }
                    for (int i = 0; i < recordCount; i++)
                    {
                        // Duplicates are dropped here, so the list holds each DocEntry once in
                        // first-seen order; for rows 5, 7, 5 the result is [5, 7]. Contains is a
                        // linear scan, so the loop costs grows with the square of the row count.
                        if (!validDocEntries.Contains(recordset.Fields.Item("DocEntry").Value))
                        {
                            validDocEntries.Add(recordset.Fields.Item("DocEntry").Value);
                        }
                        // The cursor must advance on every pass, or the same row would be read
                        // recordCount times.
                        recordset.MoveNext();
                    }
                    return validDocEntries;
                }
            }
            catch (Exception error)
            {
                // Any failure, including a missing DocEntry field, is rethrown with the original
                // exception kept as the inner exception.
                throw new Exception(String.Format("An unexpected error occurred while the list of Manufacturing Order DocEntries were generated: {0}", error.Message), error);
            }
        }

        /// <summary>
        /// Returns the list of Manufacturing Order DocEntries used by the specified Series and Item Code combination.
        /// </summary>
        /// <param name="series">The series for which the valid Manufacturing Order DocEntries will be generated.</param>
        /// <param name="itemCode">The item code for which valid Manufacturing Order DocEntries will be returned.</param>
        internal static List<int> GetManufacturingOrderDocEntries(int series, string itemCode)
        {
            List<int> validDocEntries = new List<int>();
            if (series <= 0 || String.IsNullOrEmpty(itemCode))
            {
                return validDocEntries;
            }
            try
            {
                using (CTRecordset recordset = new BaseTechnologyQueries().GetManufacturingOrderDocEntries("", series, itemCode))
                {
                    int recordCount = recordset.RecordCount;
                    if (recordCount == 0)
                    {
                        return validDocEntries;
                    }
                    for (int i = 0; i < recordCount; i++)
                    {
                        // Same de-duplication as the operation lookup: each DocEntry appears once,
                        // in the order first read.
                        if (!validDocEntries.Contains(recordset.Fields.Item("DocEntry").Value))
                        {
                            validDocEntries.Add(recordset.Fields.Item("DocEntry").Value);
                        }
                        recordset.MoveNext();
                    }
                    return validDocEntries;
                }
            }
            catch (Exception error)
            {
                throw new Exception(String.Format("An unexpected error occurred while the list of Manufacturing Order DocEntries were generated: {0}", error.Message), error);
            }
        }

        /// <summary>
        /// Returns the list of Reference Codes found for the specified Property Code.
        /// </summary>
        /// <param name="prpCode">The Property Code value to build up the list of Reference Codes for.</param>
        internal static List<string> GetReferenceCodes(string prpCode)
        {
            try
            {
                using (CTRecordset recordset = new QualityControlBaseQueries().GetReferenceCodes("", prpCode))
                {
                    int recordCount = recordset.RecordCount;
                    if (recordCount == 0)
                    {
                        return new List<string>();
                    }
                    List<string> codes = new List<string>();
                    for (int i = 0; i < recordCount; i++)
                    {
                        // Unlike the DocEntry lookups, duplicates are kept and prpCode is not
                        // checked before the query.
                        codes.Add(recordset.Fields.Item("U_WordCode").Value);
                        recordset.MoveNext();
                    }
                    return codes;
                }
            }
            catch (Exception error)
            {
                throw new Exception(String.Format("An unexpected error occurred while the list of Reference Codes was generated: {0}", error.Message), error);
            }
        }
    }
}
