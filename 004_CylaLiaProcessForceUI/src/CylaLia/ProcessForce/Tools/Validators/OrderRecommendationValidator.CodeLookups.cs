/*
 * Looks up the codes the order recommendation validator needs: the bill of materials code for an
 * item and revision, the item's default MRP bill of materials code, its item details code, and the
 * newest manufacturing order DocEntry. The three public lookups run a QueryManager simple query or
 * an MRPBaseQueries call, dispose the recordset, and return a field of its current row, or an
 * empty string when nothing matches. They rethrow failures wrapped in an Exception naming the
 * lookup. The private method queries the DI API directly and releases its own COM objects.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.MRP;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.Tools.Validators
{
    internal partial class OrderRecommendationValidator
    {
        [Log]
        public static string GetBomCode(string itemCode, string revCode)
        {
            try
            {
                QueryManager queryManager = new QueryManager
                {
                    SimpleTableName = "@DORBEFEN_OBOM"
                };
                queryManager.SetSimpleResultFields(new string[]
                {
                    "Code"
                });
                // The where fields pair by position with the parameter array below, so U_ItemCode
                // takes itemCode and U_Revision takes revCode; reordering either list breaks the
                // match.
                queryManager.SetSimpleWhereFields(new string[]
                {
                    "U_ItemCode",
                    "U_Revision"
                });
                using (CTRecordset ctrecordset = queryManager.ExecuteSimpleParameters("", new object[]
                {
                    itemCode,
                    revCode
                }))
                {
                    // No match gives an empty string rather than null, so callers must test for
                    // "".
                    if (ctrecordset.RecordCount == 0)
                    {
                        return "";
                    }
                    return ctrecordset.Fields.Item("Code").Value;
                }
            }
            catch (Exception ex)
            {
                // The original exception stays as the inner exception, and its message is appended
                // to the lookup's name.
                throw new Exception(string.Format("Bill of Materials code retrieving failure: {0}", ex.Message), ex);
            }
        }

        [Log]
        public static string GetBomDefaultCode(string itemCode)
        {
            try
            {
                using (CTRecordset defaultForMrpBillOfMaterialsCode = new MRPBaseQueries().GetDefaultForMrpBillOfMaterialsCode("", itemCode))
                {
                    if (defaultForMrpBillOfMaterialsCode.RecordCount == 0)
                    {
                        return "";
                    }
                    // This query's result column is BomCode, not Code as in the table lookups.
                    return defaultForMrpBillOfMaterialsCode.Fields.Item("BomCode").Value;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Bill of Materials default code retrieving failure: {0}", ex.Message), ex);
            }
        }

        [Log]
        public static string GetItemDetailsCode(string itemCode)
        {
            try
            {
                QueryManager queryManager = new QueryManager
                {
                    SimpleTableName = "@DORBEFEN_OIDT"
                };
                queryManager.SetSimpleResultFields(new string[]
                {
                    "Code"
                });
                queryManager.SetSimpleWhereFields(new string[]
                {
                    "U_ItemCode"
                });
                using (CTRecordset ctrecordset = queryManager.ExecuteSimpleParameters("", new object[]
                {
                    itemCode
                }))
                {
                    // An item with no details row yields "" instead of an exception.
                    if (ctrecordset.RecordCount == 0)
                    {
                        return "";
                    }
                    return ctrecordset.Fields.Item("Code").Value;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Item Details code retrieving failure: {0}", ex.Message), ex);
            }
        }

        private static string GetLastManufacturingOrderId()
        {
            SAPbobsCOM.Recordset recordset = Core.Connection.ConnectionHolder.GetCompany("").GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;
            try
            {
                // Descending order with TOP 1 returns the largest DocEntry: with entries 3, 7 and
                // 12 the method returns "12".
                recordset.DoQuery("SELECT TOP 1 \"DocEntry\" FROM \"@DORBEFEN_OMOR\" ORDER BY \"DocEntry\" DESC");
                if (recordset.RecordCount == 0)
                {
                    return "";
                }
                SAPbobsCOM.Fields fields = recordset.Fields;
                SAPbobsCOM.Field field = fields.Item("DocEntry");
                // The field and fields objects are released here, once the value is read, before
                // the outer finally releases the recordset.
                try
                {
                    dynamic value = field.Value;
                    return value.ToString();
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(field);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(fields);
                }
            }
            catch
            {
                return "";
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(recordset);
            }
        }
    }
}
