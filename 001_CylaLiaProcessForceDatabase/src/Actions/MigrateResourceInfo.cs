/*
 * Runs the resource planning information migration during setup and reports the outcome both on
 * the client status bar and in the returned Result. The status bar first says a migration is
 * needed, then shows success when the migrator reports no errors and a warning otherwise. Each
 * string in the migrator's Errors becomes one Error in the Result, so an empty Result means the
 * migrator reported no errors.
 */
using System.Text;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.Resource;

using SAPbouiCOM;


namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.9022, true)]
    class MigrateResourceInfo : SetupCustomAction
    {
        public override Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("Resource_PlanningInformationMigrationNeeded"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);

            try
            {
                ResourcePlanningInformationDataMigrator dataMigrator = new ResourcePlanningInformationDataMigrator(string.Empty);
                dataMigrator.Migrate();

                if (dataMigrator.Errors.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("Resource_PlanningInformationMigrationSuccess"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                }
                else
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("Resource_PlanningInformationMigrationNotAllResourcesHasBeenMigrated"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    
                    StringBuilder message = new StringBuilder();
                    message.AppendLine(Translation.GetTranslatedMessage("Resource_PlanningInformationMigrationNotAllResourcesHasBeenMigrated"));
                    message.AppendLine();
                    message.AppendLine("Resource ID\t\t\tException");
                    foreach (var error in dataMigrator.Errors)
                    {
                        message.AppendLine(error);
                    }
                }

                Result result = new Result();
                // Runs for both outcomes; with no errors the loop adds nothing and the Result
                // stays empty.
                foreach(var error in dataMigrator.Errors)
                {
                    result.Add(new Error(error));
                }

                return result;
            }
            catch(System.Exception ex)
            {
                // Any exception from the migrator ends here. ex.Message is passed into the
                // translated text, which is shown as an error on the status bar and returned as
                // the Result's only Error, so the caller gets no per-resource errors in this case.
                string message = Translation.GetTranslatedMessage("Resource_PlanningInformationMigrationFailedWithUnknownException", ex.Message);
                ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                Result result = new Result();
                result.Add(new Error(message));

                return result;
            }
        }
    }
}
