using System;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4124)]
    class ItemDetailsDeleteDoubledInventoryLines : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result result = new Result();
            Recordset recordSet = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);

            // Null RevisionCode or WhsCode values are compared as equal in the join, so such rows
            // are kept or deleted like any other.
            string query = @"DELETE 
	IDT13
FROM
	""@DORBEFEN_IDT13"" as IDT13
	LEFT JOIN
		(
		SELECT
			""Code"", ""U_RevisionCode"", ""U_WhsCode"", MIN(""LineId"") as min_LineId
		FROM
			""@DORBEFEN_IDT13""
		GROUP BY
			""Code"",
			""U_RevisionCode"",
			""U_WhsCode""
		) as v
		ON IDT13.""Code"" = v.""Code""
		AND (IDT13.""U_RevisionCode"" = v.""U_RevisionCode"" OR (IDT13.""U_RevisionCode"" IS NULL AND v.""U_RevisionCode"" IS NULL))
		AND (IDT13.""U_WhsCode"" = v.""U_WhsCode"" OR (IDT13.""U_WhsCode"" IS NULL AND v.""U_WhsCode"" IS NULL))
		AND IDT13.""LineId"" = min_LineId
WHERE
	v.""Code"" IS NULL";
            // HANA form: the same left join selects the rows to delete, and the outer DELETE
            // removes them by their (Code, LineId) pair.
            string queryHana = @"DELETE
FROM
	""@DORBEFEN_IDT13""
WHERE
    (""Code"", ""LineId"") IN
    (
    SELECT
        IDT13.""Code"", IDT13.""LineId""
    FROM
    	""@DORBEFEN_IDT13"" as IDT13
    	LEFT JOIN
    		(
    		SELECT
    			""Code"", ""U_RevisionCode"", ""U_WhsCode"", MIN(""LineId"") as min_LineId
    		FROM
    			""@DORBEFEN_IDT13""
    		GROUP BY
    			""Code"",
    			""U_RevisionCode"",
    			""U_WhsCode""
    		) as v
    		ON IDT13.""Code"" = v.""Code""
    		AND (IDT13.""U_RevisionCode"" = v.""U_RevisionCode"" OR (IDT13.""U_RevisionCode"" IS NULL AND v.""U_RevisionCode"" IS NULL))
    		AND (IDT13.""U_WhsCode"" = v.""U_WhsCode"" OR (IDT13.""U_WhsCode"" IS NULL AND v.""U_WhsCode"" IS NULL))
    		AND IDT13.""LineId"" = min_LineId
    WHERE
    	v.""Code"" IS NULL
	);";
            try
            {
                string queryFinal = ConnectionHolder.DbType == DatabaseType.dt_HANADB ? queryHana : query;
                recordSet.DoQuery(queryFinal);
                return result;
            }
            catch
            {
                // Any exception from DoQuery is caught here. Error 29000003 is added and
                // registered, and Run returns the result that holds it.
                result.Add(new Error(29000003, "Error while updateing Item Details"));
                result.Register("");
            }
            finally
            {
                // Runs on both paths, so the recordset is released whether the delete succeeded or
                // not.
                Memory.ReleaseComObject(recordSet);
            }
            return result;
        }
    }
}
