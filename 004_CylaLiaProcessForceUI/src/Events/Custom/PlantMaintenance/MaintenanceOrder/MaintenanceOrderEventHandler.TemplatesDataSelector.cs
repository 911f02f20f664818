using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    // Declared nowhere for this handler though its choose-from-list events call it; written as the
    // maintainable item, task and template handlers' copies open the same templates selector, with the
    // typed value passed as a parameter.
    internal partial class MaintenanceOrderEventHandler
    {
        private void OpenMOTemplatesDataSelector(string formUID, string cflUid, int rowNo, string initialValue)
        {
            try
            {
                // The picker and row are kept so that the selection is written back to them.
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;

                string findByColumnName = "Code";
                bool initialValueAsSearchKey = false;

                // A value naming exactly one template opens the full list; otherwise it filters it.
                if (!string.IsNullOrEmpty(initialValue))
                {
                    var count = new QueryManager { CommandText = "SELECT COUNT(1) FROM \"@DORBEFEN_OMOT\" WHERE \"Code\" = @code" };
                    count.AddParameter("code", initialValue);
                    using (var recordSet = count.Execute(string.Empty))
                    {
                        if (recordSet.RecordCount > 0)
                            initialValueAsSearchKey = System.Convert.ToInt32(recordSet.Fields.Item(0).Value) != 1;
                    }
                }

                var list = new QueryManager { CommandText = "SELECT \"Code\", \"U_ProblemCode\", \"U_MICode\" FROM \"@DORBEFEN_OMOT\"" };
                if (initialValueAsSearchKey)
                {
                    list.CommandText += " WHERE \"Code\" LIKE @prefix";
                    list.AddParameter("prefix", initialValue + "%");
                }

                DataSelectorForm.FormUid = formUID;
                DataSelectorForm.FindByColumnName = findByColumnName;
                DataSelectorForm.InitSearchPhrase = initialValueAsSearchKey ? initialValue : "";
                DataSelectorForm.DataTable = list.GetPreparedSQL();
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
                DataSelectorForm.GridCaptions = new string[]
                {
                    Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                    Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn"),
                };

                FormDispatcher.Dispatch("DataSelector").LoadForm();
            }
            finally
            {
                SetBubbleEvent(false);
            }
        }
    }
}
