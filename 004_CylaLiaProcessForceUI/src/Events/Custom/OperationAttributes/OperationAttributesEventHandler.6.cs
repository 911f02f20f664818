/*
 * Handles item events for forms of type "DORBEFEN_OpAttr". When the "add" item is pressed, it
 * flushes the matrix into the form's "@DORBEFEN_OPE3" data source. It then finds the parent form
 * through the UID stored in the "FatherUID" user data source and copies matching rows into the
 * parent's data source of the same name. Finally it passes false to SetBubbleEvent and closes the
 * form. On close, it shifts the modal form UIDs kept in ApplicationItemEventRegister.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Registers;
using SAPbouiCOM;

using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationAttributes
{
	[EnableEvent("DORBEFEN_OpAttr")]
	public class OperationAttributesEventHandler : ApplicationItemEvent
	{
		public OperationAttributesEventHandler()
		{
		}
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "add")
				{
					SAPbouiCOM.Form frm = itemEvent.CurrentForm;
					
					SAPbouiCOM.IMatrix oMatrix = (frm.Items.Item("mtx_0").Specific as SAPbouiCOM.Matrix);
					// Matrix edits stay in the UI until flushed, so without this the copy would
					// read the data source's older values.
					oMatrix.FlushToDataSource();

					UserDataSource UDSFatherUID = frm.DataSources.UserDataSources.Item("FatherUID");
					SAPbouiCOM.Form parentForm = ConnectionHolder.Application.Forms.Item(UDSFatherUID.Value.Trim());
					SAPbouiCOM.DBDataSource inDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
					SAPbouiCOM.DBDataSource outDataSource = parentForm.DataSources.DBDataSources.Item("@DORBEFEN_OPE3");
					CopyDatasources(inDataSource, ref outDataSource);
					SetBubbleEvent(false);
					frm.Close();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		private void CopyDatasources(SAPbouiCOM.DBDataSource inds, ref SAPbouiCOM.DBDataSource outds)
		{
			// Maps each source row index to a "ResCode:ParCode" key, so resource "R1" with
			// parameter "P2" gives "R1:P2".
			Dictionary<int, string> RowsUIDs = new Dictionary<int, string>();
			for (int i = 0; i < inds.Size; i++)
			{
				var key = inds.GetValue("U_ResCode", i).Trim() + ":" + inds.GetValue("U_ParCode", i).Trim();
				RowsUIDs.Add(i, key);
			}

			for (int i = 0; i < outds.Size; i++)
			{

				var key = outds.GetValue("U_ResCode", i).Trim() + ":" + outds.GetValue("U_ParCode", i).Trim();

				// Parent rows with no matching key stay unchanged, and the break means the first
				// matching source row wins.
				foreach (var item in RowsUIDs)
				{
					if (item.Value.Equals(key))
					{
						// Fields are copied by position up to the parent's field count, which
						// relies on both sources sharing the same field order.
						for (int j = 0; j < outds.Fields.Count; j++)
						{
							var val = inds.GetValue(j, item.Key).Trim();
							outds.SetValue(j, i, val);
						} break;
					}
				}
			}
		}
		public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Closing promotes the second modal UID into the first slot, or clears the first
				// slot when no second UID is set.
				if (!String.IsNullOrEmpty(ApplicationItemEventRegister.ModalFORMUID))
				{
					if (String.IsNullOrEmpty(ApplicationItemEventRegister.SecoudModalFormUID))
					{
						ApplicationItemEventRegister.ModalFORMUID = String.Empty;
						return;
					}
					ApplicationItemEventRegister.ModalFORMUID = ApplicationItemEventRegister.SecoudModalFormUID;
					ApplicationItemEventRegister.SecoudModalFormUID = String.Empty;
				}
			}
			catch (Exception) { throw; }
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			bool handled = false;
			handled = itemEvent.FormTypeEx.Equals("DORBEFEN_OpAttr");
			return handled;
		}
		public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
