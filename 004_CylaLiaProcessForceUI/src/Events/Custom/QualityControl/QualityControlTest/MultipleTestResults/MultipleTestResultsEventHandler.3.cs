/*
 * Handles events on a test-results form whose matrix is backed by a data table named Data.
 * Pressing item 1 builds statistics from the matrix and table, asks this form's entry in
 * MultipleTestResultsManager.Instances which data to transfer, saves that data and closes the
 * form. Closing the form then removes that entry, so the entry must still exist when the click is
 * handled. Link presses in the matrix's reference and inspector columns look up a table code from
 * the row's value and open the matching master data form.
 */
using CylaLia.Core.DI.UDF;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Core;
using CylaLia.ProcessForce.Metadata.QualityControl;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    internal partial class MultipleTestResultsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is released in the outer finally on every path, including clicks on items
            // other than 1.
            Form form = itemEvent.CurrentForm;
            try
            {
                #region OK

                // Item 1 is handled as the OK button; any other click passes through with no
                // action here.
                if (itemEvent.ItemUID == "1")
                {
                    string dataToTransfer = "";
                    var itmMain = form.Items;
                    var itm = itmMain.Item("DataMtx");
                    var mtx = itm.Specific as SAPbouiCOM.Matrix;
                    var dataSource = form.DataSources;
                    var dataTables = dataSource.DataTables;
                    var dtData = dataTables.Item("Data");

                    // The matrix and data-source wrappers are released in reverse order of
                    // acquisition even if computing the transfer data throws. The form itself is
                    // still needed for SaveData and Close.
                    try
                    {
                        dataToTransfer = MultipleTestResultsManager.Instances[FormUID].DetermineDataToTransfer(form,
                            GetStatistics(form, mtx, dtData)
                        );
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dtData);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(mtx);
                        Memory.ReleaseComObject(itm);
                        Memory.ReleaseComObject(itmMain);
                    }

                    // Saving must come before Close, because the close handler removes this form's
                    // manager entry.
                    MultipleTestResultsManager.Instances[FormUID].SaveData(form, dataToTransfer);

                    form.Close();
                }

                #endregion
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Checking first keeps removal harmless for a form that never had a manager entry.
            if (MultipleTestResultsManager.Instances.ContainsKey(FormUID))
            {
                MultipleTestResultsManager.Instances.Remove(FormUID);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region -Link Selection-

                Form form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "DataMtx")
                    {
                        if (itemEvent.ColUID == "RefCode")
                        {
                            // Matrix rows count from 1 while data table rows count from 0, so
                            // clicking matrix row 1 reads data table row 0.
                            string refCode = GetDataTableValue(form,
                                "RefCode",
                                itemEvent.Row - 1);

                            // An empty table code means nothing matches the reference value, and
                            // no form is opened.
                            string wordTableCode = QualityControlTools.GetWordTableCode(string.Empty, refCode);

                            if (!string.IsNullOrEmpty(wordTableCode))
                            {
                                FormOpener.OpenMasterDataForm(
                                    "DORBEFEN_34",
                                    wordTableCode,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.cWordTypes,
                                    false
                                );
                            }
                        }
                        else if (itemEvent.ColUID == "InsCode")
                        {
                            // This is the same row-to-table lookup as the reference column, done
                            // for the inspector code.
                            string inspCode = GetDataTableValue(form,
                                "InsCode",
                                itemEvent.Row - 1);
                            string insTableCode = QualityControlTools.GetInspectorTableCode(string.Empty, inspCode);

                            if (!string.IsNullOrEmpty(insTableCode))
                            {
                                FormOpener.OpenMasterDataForm(
                                    "DORBEFEN_46",
                                    insTableCode,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.cInspector,
                                    false
                                );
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
                    // Bubbling is turned off on every path, including after an error, so
                    // the matrix's default link action never runs and only the forms opened here
                    // appear.
                    SetBubbleEvent(false);
                    // The form wrapper is released only after bubbling is switched off.
                    Memory.ReleaseComObject(form);
                }

            #endregion
        }
    }
}
