/*
 * Copies the revision of each required item line onto the picked item lines that point to it and
 * have no revision yet, for both the PRE and the POR table pairs.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4418)]
    internal class UpdateRevisionCodeOnPickedItem : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> sqls = new List<string>();
            // Picked lines are matched to required lines by DocEntry and by U_ReqItmLn equal to
            // the required line's U_LineNum. Here the source column is U_RevisionCode, while in
            // the POR pair it is U_Revision.
            sqls.Add(@"UPDATE
					P2
				SET
					P2.""U_Revision"" = P1.""U_RevisionCode""
				FROM
					""@DORBEFEN_PRE2"" P2
				INNER JOIN ""@DORBEFEN_PRE1"" P1 on P1.""DocEntry"" = P2.""DocEntry"" AND P1.""U_LineNum"" = P2.""U_ReqItmLn""
				WHERE
					P2.""U_Revision"" IS NULL");
            sqls.Add(@"UPDATE
					P2
				SET
					P2.""U_Revision"" = P1.""U_Revision""
				FROM
					""@DORBEFEN_POR2"" P2
				INNER JOIN ""@DORBEFEN_POR1"" P1 on P1.""DocEntry"" = P2.""DocEntry"" AND P1.""U_LineNum"" = P2.""U_ReqItmLn""
				WHERE
					P2.""U_Revision"" IS NULL");
            SAPbobsCOM.Recordset rs = CylaLia.Core.Connection.ConnectionHolder.GetCompany(this.Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                // The statements run in list order on one recordset. If the first throws, the
                // second is skipped and the exception reaches the caller.
                foreach (var item in sqls)
                    rs.DoQuery(item);
                return new Result();
            }
            finally
            {
                rs.ReleaseComObject();
            }
        }
    }
}
