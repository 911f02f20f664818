/*
 * Defines a stored query for @DORBEFEN_OCPL records whose U_Delivery date is today and whose
 * partner is a customer. It returns a fixed message, delivery date, quantity, item, batch, partner
 * name and document number. The constructor picks the MsSql text or the other dialect from
 * ConnectionHolder.DbType, and a filter change belongs in both.
 */
using System.Linq;
using CylaLia.Core.DI;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Alerts.Query.QualityControl
{
    [CylaLia.Core.DI.Setup.Attributes.Install]
    public class SampleReceiveCustomerQuery : global::CylaLia.Core.DI.Setup.UDO.Model.Query
    {
        public const string QueryName = "Alert: Sample Receive Customer";
        public SampleReceiveCustomerQuery()
        {
            QueryCategory = "Process Force";
            QueryDescription = QueryName;
            // The WHERE test on CardType 'C' drops records whose U_BpCode matches no OCRD row,
            // even though that join is outer. Each @DORBEFEN_CPL2 line gives its own row. Time of
            // day on U_Delivery is ignored because both sides are cast to date.
            QueryString = ConnectionHolder.DbType == DatabaseType.MsSql ? @"SELECT
	 
	N'We will recieved sample from customer. ' [Meesage],
	T0.U_Delivery [Delivery date],
	T0.U_Quantity [Quantity],
	T1.ItemCode,
	T1.ItemName,
	T4.U_Batch [Batch Number],
	T3.CardName,
	T0.DocNum [Complaint Number]
FROM
	[@DORBEFEN_OCPL] T0
	INNER JOIN OITM T1 ON T0.U_ItemCode = T1.ItemCode
	LEFT OUTER JOIN [@DORBEFEN_IDT1] T2 ON T0.U_ItemCode = T2.U_ParentItemCode AND T0.U_RevCode = T2.U_Code
	LEFT OUTER JOIN OCRD T3 ON T0.U_BpCode = T3.CardCode
	LEFT OUTER JOIN [@DORBEFEN_CPL2] T4 ON T0.DocEntry = T4.DocEntry
	LEFT OUTER JOIN OWHS T5 ON T0.U_WhsCode = T5.WhsCode
WHERE
		CONVERT(date,T0.U_Delivery) = CONVERT(date,GETDATE())
	AND T3.CardType = 'C'
FOR BROWSE": @"SELECT n'We will recieved sample from customer. ' AS ""Meesage"", T0.""U_Delivery"" AS ""Delivery date"", 
    T0.""U_Quantity"" AS ""Quantity"", T1.""ItemCode"", T1.""ItemName"", T4.""U_Batch"" AS ""Batch Number"", T3.""CardName"", 
    T0.""DocNum"" AS ""Complaint Number"" 
FROM ""@DORBEFEN_OCPL"" T0 
    INNER JOIN OITM T1 ON T0.""U_ItemCode"" = T1.""ItemCode"" 
    LEFT OUTER JOIN ""@DORBEFEN_IDT1"" T2 ON T0.""U_ItemCode"" = T2.""U_ParentItemCode"" AND T0.""U_RevCode"" = T2.""U_Code"" 
    LEFT OUTER JOIN OCRD T3 ON T0.""U_BpCode"" = T3.""CardCode"" 
    LEFT OUTER JOIN ""@DORBEFEN_CPL2"" T4 ON T0.""DocEntry"" = T4.""DocEntry"" 
    LEFT OUTER JOIN OWHS T5 ON T0.""U_WhsCode"" = T5.""WhsCode"" 
WHERE CAST(T0.""U_Delivery"" AS date) = CAST(NOW() AS date) AND T3.""CardType"" = 'C'";
        }
    }
}
