/*
 * Handles SAP Business One item events for the reasons form of operation time recording: resizing,
 * edits in the reasons grid, choose-from-list lookups, link buttons, save and close. The grid
 * "EmplTmeRec" is bound to the DataTable "Reasons", so every handler first converts the grid row
 * into a DataTable index before reading or writing the reason type, code and name. Before the
 * reason-code list opens, the row's type selects which list is attached; after a pick, the chosen
 * Code and Name are written back. A model kept in FormDataHolder under the form's UniqueID and the
 * key "Model" is shared between the validation handler and the save button.
 */
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.Helpers;
using CylaLia.Core.Messages;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Base;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Utility;
using CylaLia.ProcessForce.UI.Extensions;
using SAPbouiCOM;
using System;
using System.Data;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_ReasTimeRec; HandleEvent applies the same
    /// filter on FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    internal class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {

        public OperationTimeRecordingReasonsEventHandler() : base()
        {
            // The resize layout is built once per handler instance, so OnFormResizeAfter can use
            // formresizer without checking whether it is set.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout is taken from the form's XML definition at this relative path.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;

            // Hidden forms are skipped and only a visible form is rearranged.
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Only a grid cell whose value actually changed triggers the model round-trip;
                // plain focus changes do not.
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged == true)
                {
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {


            try
            {
                if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
                {
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    // The grid row number is mapped to the DataTable row, so the clear lands on
                    // the row the user sees.
                    int ind = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable Dt = frm.DataSources.DataTables.Item("Reasons");
                    // Changing the reason type empties code and name, so a code picked from one
                    // type's list does not stay under the other type.
                    Dt.SetValue("U_ReasonCode", ind, "");
                    Dt.SetValue("ReasonName", ind, "");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {
                    // When the list returns no selection, the row is left unchanged.
                    if (itemEvent.CFL_Event.SelectedObjects == null) return;
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    int ind = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable Dt = frm.DataSources.DataTables.Item("Reasons");
                    // Only the first selected object (index 0) is used, even if several are
                    // returned.
                    Dt.SetValue("U_ReasonCode", ind, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                    Dt.SetValue("ReasonName", ind, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }



        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {



            try
            {
                if (itemEvent.ItemUID == "lnkResCode")
                {
                    // The resource code is read from the user data source "ResCode" and trimmed
                    // before lookup; the first argument is passed as an empty string.
                    string code = ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
                    FormOpener.OpenMasterDataForm("DORBEFEN_12",  code, ObjectTypes.otResourceTechnologyCard, false);
                    // Stopping the bubble keeps the default link action from running after the
                    // custom master-data form opens.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }


        }


        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
                {
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    SAPbouiCOM.Grid Grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                    GridColumn Column = Grid.Columns.Item("U_ReasonCode");
                    int ind = Grid.GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable Dt = frm.DataSources.DataTables.Item("Reasons");

                    string ReasonType = Dt.GetValue("U_ReasonType", ind).Trim();
                    string ReasonCode = Dt.GetValue("U_ReasonCode", ind).Trim();

                    // Type "SC" opens DORBEFEN_SCReason as otOREAReason; any other type, including
                    // an empty one, opens DORBEFEN_RWReason as otOrdinaryReason.
                    FormOpener.OpenMasterDataForm(ReasonType == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", ReasonCode, ReasonType == "SC" ? ObjectTypes.otOREAReason : ObjectTypes.otOrdinaryReason, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
                {

                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    SAPbouiCOM.Grid Grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                    GridColumn Column = Grid.Columns.Item("U_ReasonCode");
                    int ind = Grid.GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable Dt = frm.DataSources.DataTables.Item("Reasons");
                    string ReasonType = Dt.GetValue("U_ReasonType", ind).Trim();
                    // An empty type is defaulted to "SC" and also written to the DataTable, so the
                    // stored row agrees with the list chosen here and with the link handler's
                    // choice.
                    if (String.IsNullOrEmpty(ReasonType))
                    {
                        Dt.SetValue("U_ReasonType", ind, "SC");
                        ReasonType = "SC";
                    }
                    // The list is switched on the column just before it opens, so each row can
                    // draw codes from a different list.
                    if (ReasonType == "SC")
                    {
                        (Column as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                    }
                    else
                    {
                        (Column as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                    }
                    (Column as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // The two checks are independent; "btnSave" saves through the shared model and "2"
                // closes the form.
                if (itemEvent.ItemUID == "btnSave")
                {
                    // The cast throws if the resource stored under "Model" is not an
                    // OperationTimeRecReasonModel.
                    OperationTimeRecReasonModel recmodel = (OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                    recmodel.Save();
                }
                if (itemEvent.ItemUID == "2")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {

            // The model is fetched outside the try, so a failed lookup throws without freezing the
            // form.
            OperationTimeRecReasonModel recmodel = (OperationTimeRecReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing suppresses redraws while the model rewrites the grid; the finally block
                // unfreezes even if loading throws.
                frm.Freeze(true);
                // The grid is read into the model first and then written back, so the user's edit
                // survives the reload.
                recmodel.LoadFromForm();

                recmodel.LoadToForm();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                frm.Freeze(false);
            }


        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Returns true only for forms of type DORBEFEN_ReasTimeRec, repeating the filter of
            // the EnableEvent attribute.
            bool res = itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";



            return res;
        }
    }
}
