/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ReasTimeRec", where reasons for
 * an operation time recording are edited in a grid bound to the "Reasons" data table. Each row's
 * reason type decides which choose-from-list and master data form apply to its reason code. Before
 * a list opens, an empty type is set to "SC" and the column's list is switched to match. After a
 * pick, the code and name are written to the row, and changing the type clears them. The form's
 * model, kept in FormDataHolder under "Model", is reloaded after a grid edit and saved by the save
 * button.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordings;
using CylaLia.ProcessForce.API.Master.Resource;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Forms.Custom.OperationTimeRecordings;
using CylaLia.ProcessForce.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    internal class OperationTimeRecordingReasonsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The layout helper is built once per handler instance and reused by every resize event
        /// this handler receives.
        /// </summary>
        public OperationTimeRecordingReasonsEventHandler()
        {
            this.InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            // Only visible forms are resized, so forms that are not shown are not laid out.
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec")
            {
                if (itemEvent.ItemChanged)
                {
                    // Only validations that changed a value in the grid trigger the reload, which
                    // avoids rebuilding the grid when the user just moves between cells.
                    ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm, itemEvent.Row);
                }
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                if (itemEvent.ColUID == "U_ReasonType")
                {
                    SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                    // The grid row number is mapped to its data table row index, because the two
                    // can differ and the values are read and written on the data table.
                    int i = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    SAPbouiCOM.DataTable df = frm.DataSources.DataTables.Item("Reasons");
                    // Clearing code and name when the type changes keeps a code taken from one
                    // type's list from staying paired with another type.
                    df.SetValue("U_ReasonCode", i, "");
                    df.SetValue("ReasonName", i, "");
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // A list closed without a selection gives no selected objects, and the row is left
                // unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;

                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                int i = (frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                dynamic df = frm.DataSources.DataTables.Item("Reasons");
                // Only the first selected object is used, so a multiple selection fills the row
                // from its first entry.
                df.SetValue("U_ReasonCode", i, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                df.SetValue("ReasonName", i, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                // Opens the resource master data for the code held in the "ResCode" user data
                // source; disabling bubbling stops the default link behaviour.
                FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", itemEvent.CurrentForm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()), CylaLia.ProcessForce.API.Core.ObjectTypes.Resource);
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
             {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                SAPbouiCOM.Grid grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                SAPbouiCOM.GridColumn col = grid.Columns.Item("U_ReasonCode");
                int ii = grid.GetDataTableRowIndex(itemEvent.Row);
                
                dynamic df = frm.DataSources.DataTables.Item("Reasons");

                String type = df.GetValue("U_ReasonType", ii).Trim();
                String value = df.GetValue("U_ReasonCode", ii).Trim();

                // Any type other than "SC", including an empty one, opens the downtime reason
                // form.
                FormOpener.OpenMasterDataForm((type == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason"), value, (type == "SC" ? CylaLia.ProcessForce.API.Core.ObjectTypes.ShiftChangeReason : CylaLia.ProcessForce.API.Core.ObjectTypes.DowntimeResistReason));
                SetBubbleEvent(false);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                SAPbouiCOM.Grid grid = frm.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                SAPbouiCOM.GridColumn col = grid.Columns.Item("U_ReasonCode");
                int ii = grid.GetDataTableRowIndex(itemEvent.Row);

                dynamic df = frm.DataSources.DataTables.Item("Reasons");

                String type = (df.GetValue("U_ReasonType", ii) as string).Trim();
                // An empty type is written back as "SC", so the list opened now and later link
                // presses on the row both use shift change reasons.
                if (String.IsNullOrEmpty(type))
                {
                    df.SetValue("U_ReasonType", ii, "SC");
                    type = "SC";
                }
                // The list is switched in the before event so that the list about to open already
                // matches the row's type.
                if(type == "SC")
                {
                    (col as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    (col as SAPbouiCOM.EditTextColumn).ChooseFromListUID = "DTReasonCode";
                }
                (col as SAPbouiCOM.EditTextColumn).ChooseFromListAlias = "Code";  

            } 
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                ((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
            }
            // Item "2" closes the form directly after the press.
            if(itemEvent.ItemUID == "2")
            {
                itemEvent.CurrentForm.Close();
            }
        }

        private void ChechIfWeMustNewRowInGrid(SAPbouiCOM.Form frm, int ROW)
        {
            OperationTimeRecReasonModel model = (OperationTimeRecReasonModel)FormDataHolder.GetResource(frm.UniqueID, "Model");

            try
            {
                // Freezing stops the form from redrawing while the model reloads. The finally
                // block unfreezes it even if loading throws, so the form is never left frozen.
                frm.Freeze(true);

                model.LoadFromForm();
                model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handler claims only events from forms of this type.
            var res = itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
            return res;
        }
    }
}
