/*
 * Handles SAP Business One item events for one form whose grid "EmplTmeRec" edits rows of the
 * "Reasons" data table. Each row has a reason type, with "SC" or another value, and a reason code.
 * A combo change clears the row's code and name. Before the choose-from-list opens, the column is
 * pointed at the list matching the row's type; afterwards the chosen Code and Name are copied into
 * the row. Link presses open master data forms and cancel default handling. Grid validation and
 * the Save button work on a model stored per form in FormDataHolder under "Model".
 */
using PostSharp;
using PostSharp.Serialization;
using System;
using PostSharp.Extensibility;
using PostSharp.Reflection;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;
using PostSharp.Aspects.Advices;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Attributes.FormData;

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
            // The resize layout is built once per handler instance from the form's XML definition.
            formresizer = new Core.UI.Tools.FormResizeInfo("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml" );
        }

		public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            // Resizing is skipped while the form is hidden.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }

        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ItemChanged)
            {
                // The row argument is passed along, but the called method does not use it.
                ChechIfWeMustNewRowInGrid(itemEvent.CurrentForm,itemEvent.Row);
            }
        }       

		public override void OnComboSelectAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
			if (itemEvent.ItemChanged && itemEvent.ColUID == "U_ReasonType")
			{
				Form frm = itemEvent.CurrentForm;
				// A grid row index can differ from the data table row, for example when the grid
				// is sorted, so it is mapped before indexing "Reasons".
				int selectedRow = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
				DataTable dtReason = frm.DataSources.DataTables.Item("Reasons");
				// A code and name picked for the previous type would not match the new type, so
				// both are blanked.
				dtReason.SetValue("U_ReasonCode", selectedRow, "");
				dtReason.SetValue("ReasonName", selectedRow, "");
			}
        }

        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
			if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
			{
				DataTable cflData = itemEvent.CFL_Event.SelectedObjects;
                // Nothing is selected when the list is closed without a choice, so the row is left
                // unchanged.
                if (cflData == null)
                    return;
                Form frm = itemEvent.CurrentForm;
				int selectedRow = (frm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
				DataTable dtReason = frm.DataSources.DataTables.Item("Reasons");
				// Only the first selected object, at index 0, is used.
				dtReason.SetValue("U_ReasonCode", selectedRow, cflData.GetValue("Code", 0));
				dtReason.SetValue("ReasonName", selectedRow, cflData.GetValue("Name", 0));
			}
        }

		public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lnkResCode")
            {
                var form=itemEvent.CurrentForm;

                // The resource code comes from the trimmed "ResCode" user data source, passed to
                // GetResourceCode with an empty first argument.
                string resouceCode = ItemUtils.Technology.GetResourceCode("", form.DataSources.UserDataSources.Item("ResCode").ValueEx.Trim());
                FormOpener.OpenMasterDataForm("DORBEFEN_12", resouceCode, ObjectTypes.cFixedCapacity);
                // Stops the default link action so only the master data form opens.
                base.SetBubbleEvent(false);
            }                
        }


		public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
			if (itemEvent.ItemUID == "EmplTmeRec" && itemEvent.ColUID == "U_ReasonCode")
			{
				Form frm = itemEvent.CurrentForm;
				Grid grd = frm.Items.Item("EmplTmeRec").Specific as Grid;
				grd.Columns.Item("U_ReasonCode");
				int selectedRow = grd.GetDataTableRowIndex(itemEvent.Row);
					DataTable dtReason = frm.DataSources.DataTables.Item("Reasons");
					string code = (dtReason.GetValue("U_ReasonType", selectedRow) as string).Trim();
					string reasoncode = (dtReason.GetValue("U_ReasonCode", selectedRow) as string).Trim();

				// Type "SC" opens the SC reason form with SCReasonID. Any other type, including an
				// empty one, opens the RW reason form with DTReasonID.
				FormOpener.OpenMasterDataForm(code == "SC" ? "DORBEFEN_SCReason" : "DORBEFEN_RWReason", reasoncode, code == "SC" ? ObjectTypes.SCReasonID : ObjectTypes.DTReasonID);
				SetBubbleEvent(false);
			}
        }
		public override void OnChooseFromListBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
		{
			if (itemEvent.CFL_Event.ChooseFromListUID.EndsWith("ReasonCode"))
			{
				Form frm = itemEvent.CurrentForm;
				Grid grd = frm.Items.Item("EmplTmeRec").Specific as Grid;
				GridColumn column = grd.Columns.Item("U_ReasonCode");
				int selectedRow = grd.GetDataTableRowIndex(itemEvent.Row);
				DataTable dtReason = frm.DataSources.DataTables.Item("Reasons");
				string code = (dtReason.GetValue("U_ReasonType", selectedRow) as string).Trim();

				// An empty type is written back as "SC", so the row's type matches the list opened
				// for it.
				if (string.IsNullOrEmpty(code))
				{
					dtReason.SetValue("U_ReasonType", selectedRow, "SC");
					code = "SC";
				}

				// The list is chosen per row each time before it opens, because rows of different
				// types share one column.
				if (code == "SC")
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

		public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
			if (itemEvent.ItemUID == "btnSave")
			{
				((OperationTimeRecReasonModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model")).Save();
			}
			if (itemEvent.ItemUID == "2")
			{
				itemEvent.CurrentForm.Close();
			}
        }

        #region Additional Procedures

        void ChechIfWeMustNewRowInGrid(Form frm, int ROW)
        {

            // The model must already be registered for this form's UniqueID.
            OperationTimeRecReasonModel model = FormDataHolder.GetResource(frm.UniqueID, "Model");
            try
            {
                // Freezing stops repainting while the model reloads the grid, and the finally
                // block unfreezes the form even if loading throws.
                frm.Freeze(true);
                model.LoadFromForm();
                model.LoadToForm();
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        #endregion

        /// <summary>
        /// Every event callback above runs only after this filter accepts the form type.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {

            // This handler reacts only to events from forms of type DORBEFEN_ReasTimeRec.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasTimeRec";
        }


    }
}
