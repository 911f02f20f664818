/*
 * Handles item events for forms of type DORBEFEN_ReasTimeRec, where the grid EmplTmeRec shows rows
 * of the Reasons data table. A model is stored in FormDataHolder under the form's unique ID and
 * the key "Model". Validating a changed grid cell reads the form into that model and writes it
 * back, and the save button persists it. Picking a reason type clears that row's code and name.
 * The choose-from-list before-event chooses a list by type, and the after-event copies the pick
 * into the row.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.Tools;
using Newtonsoft.Json.Linq;
using CylaLia.ProcessForce.UI.Exceptions.EmployeeTimeRecording;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsEventHandler : ApplicationItemEvent
    {          

        public OperationTimeRecordingReasonsEventHandler()
            : base()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout is read from the form's XML definition and applied on every resize of a
            // visible form.
            formresizer = new Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
             if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
             {
                // Only a changed value in the grid triggers the round trip through the model.
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm,itemEvent.Row);
             }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
           if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
           {
               int rowNumber;
               var form = itemEvent.CurrentForm;
               // Grid rows are mapped to data table rows, so the writes below reach the row the
               // user sees even if the grid's order differs from the table's.
               rowNumber = (form.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
               var gridDataTable = form.DataSources.DataTables.Item("Reasons");

               // Clearing code and name makes sure a code picked under the previous type does not
               // stay on the row once the type changes.
               gridDataTable.SetValue("U_ReasonCode", rowNumber, "");
               gridDataTable.SetValue("ReasonName", rowNumber, "");
         }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                // Nothing was chosen, so the row is left as it is.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                int rowNumber;
                var form = itemEvent.CurrentForm;
                rowNumber = (form.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                var gridDataTable = form.DataSources.DataTables.Item("Reasons");


                // Only the first selected entry (index 0) is copied, even if several were chosen.
                gridDataTable.SetValue("U_ReasonCode", rowNumber, itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                gridDataTable.SetValue("ReasonName", rowNumber, itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                var frm = itemEvent.CurrentForm;
                FormOpener.OpenMasterDataForm(
                            "DORBEFEN_12",
                            ItemUtils.Technology.GetResourceCode("",frm.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim()),
                            API.Core.ObjectTypes.DocumentResourceBooking,
                            false);
                // Stops the press from bubbling on, so no further handling of the link runs after
                // the booking form opens.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
            {
                var form = itemEvent.CurrentForm;
                var grid = form.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                var column = grid.Columns.Item("U_ReasonCode");
                var rowNumber = grid.GetDataTableRowIndex(itemEvent.Row);

                var reasons = form.DataSources.DataTables.Item("Reasons");

                string ReasonType = reasons.GetValue("U_ReasonType", rowNumber).ToString().Trim();
                string ReasonCode = reasons.GetValue("U_ReasonCode", rowNumber).ToString().Trim();

                // "SC" opens the scrap reason form; any other type, empty included, opens the
                // rework reason form.
                FormOpener.OpenMasterDataForm(
                            (ReasonType == "SC")
                            ? "DORBEFEN_SCReason"
                            : "DORBEFEN_RWReason",
                            ReasonCode,
                            (ReasonType == "SC")
                            ? API.Core.ObjectTypes.ReasonsForScrap
                            : API.Core.ObjectTypes.ReasonsForRework,
                            false);
                SetBubbleEvent(false);
            }
           
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
            {
                var form = itemEvent.CurrentForm;
                var grid = form.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid;
                var column = grid.Columns.Item("U_ReasonCode");
                var rowNumber = grid.GetDataTableRowIndex(itemEvent.Row);

                var reasons = form.DataSources.DataTables.Item("Reasons");
                string ReasonType = reasons.GetValue("U_ReasonType", rowNumber).ToString().Trim();

                //Set Default Value SC for scrap reason Type

                if (String.IsNullOrEmpty(ReasonType))
                {
                    // The default is written into the table, not just the local variable, so the
                    // row keeps type SC after the list closes.
                    reasons.SetValue("U_ReasonType", rowNumber, "SC");
                    ReasonType = "SC";
                }


        // Both list IDs end with "ReasonCode", which is what OnChooseFromListAfter checks before
        // copying the pick into the row.
        if (ReasonType == "SC")
                {
                    (column as EditTextColumn).ChooseFromListUID = "SCReasonCode";
                }
                else
                {
                    (column as EditTextColumn).ChooseFromListUID = "DTReasonCode";

                }

                (column as EditTextColumn).ChooseFromListAlias = "Code";
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "btnSave")
            {
                // The model must have been stored for this form before Save is pressed; it is not
                // created here.
                OperationTimeRecReasonModel model = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                model.Save();
            }

            if (itemEvent.ItemUID == "2")
            {
                // Item "2" closes the form after its press is processed.
                itemEvent.CurrentForm.Close();
            }
        }

        #region Helpers

        /// <summary>
        /// Reloads the model from the form and pushes it back, freezing the form so the grid
        /// redraws once; the finally block unfreezes it even if the model throws.
        /// </summary>
        private void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {
            OperationTimeRecReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                frm.Freeze(true);
                model.LoadFromForm();
                model.LoadToForm();     
            }
            finally
            {frm.Freeze(false);}
        }
        #endregion
    

        /// <summary>
        /// Only events from forms of type DORBEFEN_ReasTimeRec reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
    }
}
