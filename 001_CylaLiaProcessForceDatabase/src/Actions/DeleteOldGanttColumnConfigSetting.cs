/*
 * Removes the stored setting rows named GanttRscColumnConfig from "@DORBEFEN_OUST", using the same
 * SQL for every database type.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    [Core.DI.Setup.Attributes.ExecuteInstallAction]
    class DeleteOldGanttColumnConfigSetting : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override CylaLia.Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            string sql = @"DELETE FROM ""@DORBEFEN_OUST"" WHERE ""U_Settting"" = 'GanttRscColumnConfig'";

            Core.DI.Database.QueryManager qmanager = new Core.DI.Database.QueryManager();
            qmanager.CommandText = sql;

            // The using block disposes the returned recordset as soon as the delete has run.
            using (qmanager.Execute(string.Empty))
            {
            }

            return new Core.Exceptions.Result();
        }
    }
}
