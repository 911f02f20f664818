/*
 * Handles item events of the multiple test results form, with one MultipleTestResultsManager per
 * form held in the shared Instances dictionary under its FormUID. Clicking item "1" reads the
 * "DataMtx" matrix and the "Data" data table, asks that form's manager what to transfer, saves the
 * result and closes the form. Because Instances is read with the indexer, a manager must already
 * exist for the form. Closing the form removes its manager. Link presses in the matrix open master
 * data forms for reference words or inspectors.
 */
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = null;
            form = itemEvent.CurrentForm;
            try
            {
                // Only a click on item "1" starts the transfer; any other click just releases the
                // form wrapper.
                if (itemEvent.ItemUID == "1")
                {
                    string data = "";
                    var items = form.Items;
                    var item = items.Item("DataMtx");
                    var matrix = item.Specific as SAPbouiCOM.Matrix;
                    var dataSources = form.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dataTable = dataTables.Item("Data");

                    try
                    {
                        // GetStatistics runs first, using the matrix and data table, and the
                        // manager turns its result into the string that is saved below.
                        data=MultipleTestResultsManager.Instances[FormUID].DetermineDataToTransfer(form, GetStatistics(form, matrix, dataTable));
                    }
                    finally
                    {
                        // COM wrappers are released in reverse order of acquisition, even if
                        // computing the data throws. In that case the save below is skipped.
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }
                    // Saving must come before Close, because once the form closes OnFormCloseAfter
                    // removes this form's manager.
                    MultipleTestResultsManager.Instances[FormUID].SaveData(form, data);
                    form.Close();
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
            return;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Remove the form key from the active multiple test results managers
            if (MultipleTestResultsManager.Instances.ContainsKey(FormUID))
            {
                // The ContainsKey guard means a close for a form without a manager does nothing.
                MultipleTestResultsManager.Instances.Remove(FormUID);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = null;
            form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DataMtx")
                {
                    
                    if (itemEvent.ColUID == "RefCode")
                    {
                        // Matrix rows count from 1 and data table rows from 0, so a link on matrix
                        // row 1 reads data table row 0.
                        var refCode = GetDataTableValue(form, "RefCode", itemEvent.Row - 1);
                        // An empty table code means no record matched, and no form is opened.
                        var wordCode = QualityControlTools.GetWordTableCode("", refCode);
                        if (!string.IsNullOrEmpty(wordCode))
                        {                                
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, ObjectTypes.ReferenceWord, false);
                        }
                    }
                    else if (itemEvent.ColUID == "InsCode")
                    {
                        var insCode = GetDataTableValue(form, "InsCode", itemEvent.Row - 1);
                        var insuspectorCode = QualityControlTools.GetInspectorTableCode("", insCode);
                        if (!string.IsNullOrEmpty(insuspectorCode))
                        {                                
                            FormOpener.OpenMasterDataForm("DORBEFEN_46", insuspectorCode, ObjectTypes.Inspector, false);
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
                // Bubbling is turned off in finally, so the default link action is suppressed for
                // every link press on this form, including other items and failed lookups.
                this.SetBubbleEvent(false);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
