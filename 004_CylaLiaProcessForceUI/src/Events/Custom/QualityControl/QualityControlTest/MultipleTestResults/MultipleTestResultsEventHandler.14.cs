/*
 * Handles item events on the multiple test results form. A click on item "1" builds statistics
 * from the "DataMtx" matrix and the "Data" table, has that form's manager instance turn them into
 * a data string, saves it and closes the form. Manager instances are keyed by form UID and removed
 * once the form closes. Link presses on the RefCode and InsCode columns open the matching master
 * data form in place of the default link behaviour.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    /// <summary>
    /// Ties these handlers to forms of this type.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    internal class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    string dataString = "";
                    Items items = form.Items;
                    Item item = items.Item("DataMtx");
                    Matrix matrix = item.Specific as Matrix;
                    DataSource dataSources = form.DataSources;
                    DataTables dataTables = dataSources.DataTables;
                    DataTable dataTable = dataTables.Item("Data");
                    try
                    {
                        // The manager instance for this form must already be registered under
                        // FormUID, since it is looked up by that key.
                        dataString = Tools.MultipleTestResults.MultipleTestResultsManager.Instances[FormUID].DetermineDataToTransfer(form, GetStatistics(form, matrix, dataTable));
                    }
                    finally
                    {
                        // The COM wrappers are released here, once the statistics are built and
                        // before saving, so they are freed even if building the string throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    }
                    // Saving must come before Close, because closing fires OnFormCloseAfter, which
                    // removes this manager instance.
                    Tools.MultipleTestResults.MultipleTestResultsManager.Instances[FormUID].SaveData(form, dataString);
                    form.Close();
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The guard makes the removal do nothing for forms that never registered an instance.
            if (Tools.MultipleTestResults.MultipleTestResultsManager.Instances.ContainsKey(FormUID))
            {
                Tools.MultipleTestResults.MultipleTestResultsManager.Instances.Remove(FormUID);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DataMtx")
                {
                    if (itemEvent.ColUID == "RefCode")
                    {
                        // Matrix rows are 1-based and data table rows 0-based, so clicking row 1
                        // reads table row 0.
                        string refCodeStr = GetDataTableValue(form, "RefCode", itemEvent.Row - 1);
                        string code = QualityControlTools.GetWordTableCode("", refCodeStr);
                        // An empty or null code opens nothing, so a lookup that found no match
                        // shows no form.
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.QualityControlReferenceTable, false);
                        }
                    }
                    else if (itemEvent.ColUID == "InsCode")
                    {
                        string insCodeStr = GetDataTableValue(form, "InsCode", itemEvent.Row - 1);
                        string code = QualityControlTools.GetInspectorTableCode("", insCodeStr);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_46", code, ObjectTypes.QualityControlInspector, false);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // This runs in finally, so the default link action is cancelled for every link
                // press on the form, including other columns and failed lookups.
                SetBubbleEvent(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
