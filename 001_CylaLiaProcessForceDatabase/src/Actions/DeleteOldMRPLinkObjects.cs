/*
 * Removes two user-defined object registrations if they exist: DORBEFEN_MRPLink followed by a
 * backtick, and plain DORBEFEN_MRPLink. For each code it queries OUDO first, and it loads and
 * removes the object through UserObjectsMD only when a row is found, so a missing object is
 * skipped.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    [Core.DI.Setup.Attributes.ExecuteInstallAction]
    class DeleteOldMRPLinkObjects : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override CylaLia.Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            string sql1 = "SELECT \"Code\" FROM \"OUDO\" WHERE \"Code\" = 'DORBEFEN_MRPLink`'";
            string sql2 = "SELECT \"Code\" FROM \"OUDO\" WHERE \"Code\" = 'DORBEFEN_MRPLink'";
            CylaLia.Core.DI.Database.QueryManager qmanager = new Core.DI.Database.QueryManager();
            qmanager.CommandText = sql1;
            //get wrong MRPLink object
            using (Core.DI.Database.CTRecordset rs = qmanager.Execute(string.Empty))
            {
                if (rs.RecordCount > 0)
                {
                    // A new UserObjectsMD object is fetched from the company for the empty-string
                    // token and positioned by GetByKey before Remove is called.
                    SAPbobsCOM.UserObjectsMD ico = (SAPbobsCOM.UserObjectsMD)Core.Connection.ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserObjectsMD);
                    ico.GetByKey("DORBEFEN_MRPLink`");
                    var r = ico.Remove();
                }
            }
            // The same QueryManager is reused by swapping CommandText, and the first recordset has
            // already been disposed before the second query runs.
            qmanager.CommandText = sql2;
            using (Core.DI.Database.CTRecordset rs = qmanager.Execute(string.Empty))
            {
                if (rs.RecordCount > 0)
                {
                    SAPbobsCOM.UserObjectsMD ico = (SAPbobsCOM.UserObjectsMD)Core.Connection.ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserObjectsMD);
                    ico.GetByKey("DORBEFEN_MRPLink");
                    var r = ico.Remove();
                }
            }

            return new Core.Exceptions.Result();
        }
    }
}
