/*
 * Defines a stored query for @DORBEFEN_OCPL records that carry U_QualityTest 'Y' and U_ProdRecall
 * 'Y', are linked to a supplier partner and are not at status 'CL'. Each row shows a fixed message
 * with the item, batch, warehouse and document number. The constructor picks the MsSql text or the
 * other dialect from ConnectionHolder.DbType, so both strings must be changed together.
 */
using CylaLia.Core.DI;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Alerts.Query.QualityControl
{
    [CylaLia.Core.DI.Setup.Attributes.Install]
    public class BatchOnHoldSupplierQuery : global::CylaLia.Core.DI.Setup.UDO.Model.Query
    {
        public const string QueryName = "Alert: Batch On Hold Supplier";
        public BatchOnHoldSupplierQuery()
        {
            // Matches ProcessForceQueryCategory.ProcessForceCategory by value only.
            QueryCategory = "Process Force";
            QueryDescription = QueryName;
            // OCRD is outer-joined, but the WHERE test on CardType 'S' drops any record with no
            // matching partner. A null U_ProdRecall counts as 'N'. Each @DORBEFEN_CPL2 line gives
            // its own row, and a record with no such line still gives one row with a null batch.
            QueryString = ConnectionHolder.DbType == DatabaseType.MsSql ? @"SELECT N'Plase place this batch on hold and move to warehouse. ' [Meesage], T1.ItemCode, T4.U_Batch [Batch Number], T5.WhsCode, T5.WhsName,
	T0.DocNum [Complaint Number]
FROM
	[@DORBEFEN_OCPL] T0
	INNER JOIN OITM T1 ON T0.U_ItemCode = T1.ItemCode
	LEFT OUTER JOIN [@DORBEFEN_IDT1] T2 ON T0.U_ItemCode = T2.U_ParentItemCode AND T0.U_RevCode = T2.U_Code
	LEFT OUTER JOIN OCRD T3 ON T0.U_BpCode = T3.CardCode
	LEFT OUTER JOIN [@DORBEFEN_CPL2] T4 ON T0.DocEntry = T4.DocEntry
	LEFT OUTER JOIN OWHS T5 ON T0.U_WhsCode = T5.WhsCode
WHERE
		T0.U_QualityTest = 'Y'
	AND ISNULL(T0.U_ProdRecall,'N') = 'Y'
	AND T3.CardType = 'S'
	AND T0.U_Status <> 'CL'
FOR BROWSE": @"SELECT n'Plase place this batch on hold and move to warehouse. ' AS ""Meesage"", T1.""ItemCode"", 
    T4.""U_Batch"" AS ""Batch Number"", T5.""WhsCode"", T5.""WhsName"", T0.""DocNum"" AS ""Complaint Number"" 
FROM ""@DORBEFEN_OCPL"" T0 
    INNER JOIN OITM T1 ON T0.""U_ItemCode"" = T1.""ItemCode"" 
    LEFT OUTER JOIN ""@DORBEFEN_IDT1"" T2 ON T0.""U_ItemCode"" = T2.""U_ParentItemCode"" AND T0.""U_RevCode"" = T2.""U_Code"" 
    LEFT OUTER JOIN OCRD T3 ON T0.""U_BpCode"" = T3.""CardCode"" 
    LEFT OUTER JOIN ""@DORBEFEN_CPL2"" T4 ON T0.""DocEntry"" = T4.""DocEntry"" 
    LEFT OUTER JOIN OWHS T5 ON T0.""U_WhsCode"" = T5.""WhsCode"" 
WHERE T0.""U_QualityTest"" = 'Y' AND IFNULL(T0.""U_ProdRecall"", 'N') = 'Y' AND T3.""CardType"" = 'S' AND
     T0.""U_Status"" <> 'CL'";
        }
    }
}
