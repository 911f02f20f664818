/*
 * Handles events on the multiple-test-results form. Clicking item "1" reads the "DataMtx" matrix
 * and the "Data" data table, builds statistics from them, and hands these to the form's manager
 * instance in MultipleTestResultsManager.Instances, keyed by FormUID. That instance decides what
 * data to transfer and saves it, and then the form closes. Closing removes the form's entry from
 * Instances. A link press in the matrix's RefCode or InsCode column opens the matching word or
 * inspector master data form instead of the default link action.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Validations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    string data = "";
                    SAPbouiCOM.Items items = form.Items;
                    SAPbouiCOM.Item item = items.Item("DataMtx");
                    SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                    SAPbouiCOM.DataSource ds = form.DataSources;
                    SAPbouiCOM.DataTables dts = ds.DataTables;
                    SAPbouiCOM.DataTable dt = dts.Item("Data");
                    try
                    {
                        // This runs inside the try so the COM objects are released even if the
                        // statistics or the transfer decision throws; in that case nothing is
                        // saved and the form stays open.
                        data = MultipleTestResultsManager.Instances[FormUID].DetermineDataToTransfer(form, this.GetStatistics(form, matrix, dt));
                    }
                    finally
                    {
                        // Objects are released in the reverse order of how they were obtained.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dts);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    }
                    // Saving happens only after the matrix and data table are released, using the
                    // string already computed from them.
                    MultipleTestResultsManager.Instances[FormUID].SaveData(form, data);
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
            if (MultipleTestResultsManager.Instances.ContainsKey(FormUID))
            {
                // Removing the entry keeps Instances from holding a manager for a form that no
                // longer exists.
                MultipleTestResultsManager.Instances.Remove(FormUID);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "DataMtx")
                {
                    if (itemEvent.ColUID == RuleEditData.Column.RefCode.ToString())
                    {
                        // Matrix rows are 1-based and data table rows 0-based, so clicked row 3
                        // reads table index 2.
                        string refCode = GetDataTableValue(form, RuleEditData.Column.RefCode.ToString(), itemEvent.Row - 1);
                        string word_id = QualityControlTools.GetWordTableCode("", refCode);
                        // If no word code is found for the reference, no form is opened.
                        if (!String.IsNullOrEmpty(word_id))
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", word_id, ObjectTypes.Word, false);
                    }
                    else if (itemEvent.ColUID == RuleEditData.Column.InsCode.ToString())
                    {
                        string insCode = GetDataTableValue(form, RuleEditData.Column.InsCode.ToString(), itemEvent.Row - 1);
                        string inspector_id = QualityControlTools.GetInspectorTableCode("", insCode);
                        if (!String.IsNullOrEmpty(inspector_id))
                            FormOpener.OpenMasterDataForm("DORBEFEN_46", inspector_id, ObjectTypes.Inspector, false);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Because this sits in finally, the default link action is cancelled on every
                // path, including when a lookup throws and the empty catch swallows the exception.
                SetBubbleEvent(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
