/*
 * Copies the requested item line number from POR3 and PRE3 into the U_ReqItmLn column of POR2 and
 * PRE2. Rows are matched on DocEntry and on U_LineNum equal to U_PickItemLineNo, and only rows
 * whose U_ReqItmLn is null are written.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    [Core.DI.Setup.Attributes.ExecuteInstallAction(3.30532)]
    class CopyRequiredLineNumValueFromPOR3ToPOR2Column : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override CylaLia.Core.Exceptions.Result Run(CylaLia.Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            Core.Exceptions.Result result = new Core.Exceptions.Result();
            try
            {
                // The same SQL text is sent whatever the database type.
                string sql = "UPDATE xpor2 SET xpor2.\"U_ReqItmLn\" = xpor3.\"U_ReqItemLineNo\"\r\nFROM \"@DORBEFEN_POR2\" xpor2\r\nINNER JOIN \"@DORBEFEN_POR3\" xpor3\r\nON xpor2.\"DocEntry\" = xpor3.\"DocEntry\" AND xpor2.\"U_LineNum\" = xpor3.\"U_PickItemLineNo\" where xpor2.\"U_ReqItmLn\" is null";
                CylaLia.Core.DI.Database.QueryManager qmanager = new Core.DI.Database.QueryManager();
                qmanager.CommandText = sql;
                qmanager.Execute(Token);

                string sql2 = "UPDATE pre2 SET pre2.\"U_ReqItmLn\" = pre3.\"U_ReqItemLineNo\"\r\nFROM \"@DORBEFEN_PRE2\" pre2\r\nINNER JOIN \"@DORBEFEN_PRE3\" pre3\r\nON pre2.\"DocEntry\" = pre3.\"DocEntry\" AND pre2.\"U_LineNum\" = pre3.\"U_PickItemLineNo\" where pre2.\"U_ReqItmLn\" is null";
                CylaLia.Core.DI.Database.QueryManager qmanager2 = new Core.DI.Database.QueryManager();
                qmanager2.CommandText = sql2;
                qmanager2.Execute(Token);
            }
            catch (System.Exception ex)
            {
                // A failure is reported in the returned result instead of being thrown; if the
                // POR2 update fails, the PRE2 update is not run.
                result.Add(new Core.Exceptions.Error(ex.Message));
            }
            return result;
        }
    }
}
