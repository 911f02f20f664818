/*
 * Handles the data events of the DORBEFEN_Routing form: it checks and prepares a routing before
 * add, update and delete, and refreshes the form after them. Each handler builds a routing through
 * UdoFactoryClass, fills it from the form with LoadFromForm, and calls a LoadToForm or After step.
 * Returning false through SetBubbleEvent cancels the action. Update needs both its handlers:
 * OnFormDataUpdateBefore stores the routing and form in the tmpRtgUdo and tmpForm fields, and
 * OnFormDataUpdateAfter reuses that routing. On success the form also stays frozen between the two
 * update handlers.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using SAPbouiCOM;
using RoutingDocument = CylaLia.ProcessForce.API.Documents.Routing.Routing;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
	[CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Routing")]
	internal class RoutingDataEventHandler : ApplicationDataEvent
	{
		public RoutingDataEventHandler() { }

		/// <summary>
		/// Uses a local tmpRtgUdo that hides the field, so an add leaves the routing kept for
		/// OnFormDataUpdateAfter unchanged.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				form.Freeze(true);

				IRouting tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

				var oprRPrDataTable = form.DataSources.DataTables.Item("OprRPrDT");
				var oprRPrDbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
				var oprRPrFieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
				// The three data tables are copied to the RTG4, RTG3 and RTG2 DB data sources
				// before LoadFromForm is called, each with its own list of key and code columns.
				DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDataTable, oprRPrDbDataSource, oprRPrFieldsList);

				var oprRscDataTable = form.DataSources.DataTables.Item("OprRscDT");
				var oprResourceDbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
				var oprResourceFieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
				DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDataTable, oprResourceDbDataSource, oprResourceFieldsList);

				var oprPrpDataTable = form.DataSources.DataTables.Item("OprPrpDT");
				var oprPropertyDbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
				var oprPropertyFieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
				DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDataTable, oprPropertyDbDataSource, oprPropertyFieldsList);

				(tmpRtgUdo as UIUDOBean).LoadFromForm(form, true);

				try
				{
					// A false result cancels the add with the routing's ErrorDescription. Each
					// exception type below cancels it the same way with its message, and the
					// finally block always unfreezes the form.
					if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeAdd(form))
					{
						SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
					}
				}
				catch (ResourceTimesNotValidException rtnvExc)
				{
					SetBubbleEvent(false, rtnvExc.Message);
				}
				catch (OperationResourceInvalidCycleValueException oricvExc)
				{
					SetBubbleEvent(false, oricvExc.Message);
				}
				catch (UDOException uExc)
				{
					SetBubbleEvent(false, uExc.Message);
				}
				catch (Exception exc)
				{
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					form.Freeze(false);
				}
			}
			catch (Exception exc)
			{
				// Reached when a form lookup or copy fails before the inner try. The form is
				// unfrozen here because the inner finally did not run.
				SetBubbleEvent(false, exc.Message);
				businessObjectInfo.CurrentForm.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Clears the operation combo and checks the routing again only when the add
				// succeeded. The form is unfrozen either way.
				if (businessObjectInfo.ActionSuccess)
				{
					ResetOperationCodeComboBox(businessObjectInfo.FormUID);
					tmpForm = businessObjectInfo.CurrentForm;
					tmpForm.Freeze(true);
					
					// Assigns the shared field, unlike OnFormDataAddBefore.
					tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

					try
					{
						(tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);

						// AfterAdd runs only when LoadToFormBeforeUpdate returns true. Errors go
						// to the status bar and do not undo the add.
						if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
						{
							(tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
						}
					}
					catch (Exception exc)
					{
						ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
					}
				}
				var f = businessObjectInfo.CurrentForm;
				f.Freeze(false);
			}
			catch
			{
				throw;
			}
		}

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				tmpForm = businessObjectInfo.CurrentForm;
				tmpForm.Freeze(true);

				// Stored in the field so OnFormDataUpdateAfter can call AfterUpdate and LoadToForm
				// on this same instance.
				tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

				var oprRPrDataTable = tmpForm.DataSources.DataTables.Item("OprRPrDT");
				var oprRPrDbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
				var oprRPrFieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
				DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDataTable, oprRPrDbDataSource, oprRPrFieldsList);

				var oprRscDataTable = tmpForm.DataSources.DataTables.Item("OprRscDT");
				var oprResourceDbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
				var oprResourceFieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
				DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDataTable, oprResourceDbDataSource, oprResourceFieldsList);

				var oprPrpDataTable = tmpForm.DataSources.DataTables.Item("OprPrpDT");
				var oprPropertyDbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
				var oprPropertyFieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
				DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDataTable, oprPropertyDbDataSource, oprPropertyFieldsList);

				(tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
				try
				{
					if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
					{
						SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
					}
				}
				catch (ResourceTimesNotValidException rtnvExc)
				{
					SetBubbleEvent(false, rtnvExc.Message);
				}
				catch (OperationResourceInvalidCycleValueException oricvExc)
				{
					SetBubbleEvent(false, oricvExc.Message);
				}
				catch (Exception exc)
				{
					// Unlike the typed catches, this path shows a translated DORBEFEN_UpdateError
					// prefix on the status bar and cancels without passing a message.
					ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exc.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
					SetBubbleEvent(false);
				}
				finally
				{
					// Unfreezes only when the update was cancelled. When it goes ahead, the form
					// stays frozen until the Freeze(false) at the end of OnFormDataUpdateAfter.
					if (!GetBubbleEvent())
					{
						tmpForm.Freeze(false);
					}
				}
			}
			catch (Exception exc)
			{
				SetBubbleEvent(false, exc.Message);
				businessObjectInfo.CurrentForm.Freeze(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;

				try
				{
					(tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				}
				catch (Exception exc)
				{
					ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
				}

				((UDOBean)(tmpRtgUdo as RoutingDocument)).LoadToForm(form);

				try
				{
					// Sets the "Load" user data source to "1". If Item throws, usually because the
					// source does not exist yet, the catch creates it as a short number of length
					// 5 and then sets it.
					form.DataSources.UserDataSources.Item("Load").Value = "1";
				}
				catch
				{
					form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
					form.DataSources.UserDataSources.Item("Load").Value = "1";
				}

				// Releases the freeze kept from OnFormDataUpdateBefore.
				form.Freeze(false);
			}
			catch
			{
				throw;
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				IRouting tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
				try
				{
					form.Freeze(true);
					(tmpRtgUdo as UIUDOBean).LoadFromForm(form);
					// CanDelete is the only check before a delete. If it returns false, or any
					// step throws, the delete is cancelled and the form is unfrozen in finally.
					if (!tmpRtgUdo.CanDelete())
					{
						SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
					}
				}
				catch (Exception exc)
				{
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					form.Freeze(false);
				}
			}
			catch
			{
				throw;
			}
		}

		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				if (businessObjectInfo.ActionSuccess)
				{
					// After a successful delete, the operation combo is cleared so it lists no
					// codes left from the deleted routing.
					ResetOperationCodeComboBox(businessObjectInfo.FormUID);
				}
			}
			catch
			{
				throw;
			}
		}

		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch
			{
				throw;
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				IRouting tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

				var form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					(tmpRtgUdo as UIUDOBean).LoadFromForm(form);

					(tmpRtgUdo as UIUDOBean).LoadToFormAfterLoad(form);
				}
				catch
				{
					throw;
				}
				finally
				{
					// Writing to the form can switch it to update mode. Setting OK mode means a
					// just-loaded record is not shown as changed. This runs in finally, so it
					// happens even when loading throws.
					if (form.Mode == BoFormMode.fm_UPDATE_MODE)
					{
						form.Mode = BoFormMode.fm_OK_MODE;
					}
					form.Freeze(false);
				}
			}
			catch
			{
				throw;
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Only forms of type DORBEFEN_Routing are handled by this class.
				return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Looks the form up by UID through the application. Called after a successful add or
		/// delete.
		/// </summary>
		private void ResetOperationCodeComboBox(string formUid)
		{
			var form = ConnectionHolder.Application.Forms.Item(formUid);

			var opCdCbx = form.Items.Item("rtgOprCbx").Specific as ComboBox;
			// Removing index 0 until Count reaches 0 empties the list no matter how many values it
			// has. An empty list skips the loop.
			while (opCdCbx.ValidValues.Count != 0)
			{
				opCdCbx.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
			}
			
			// Also clears the combo's bound user data source, so no old selection stays selected.
			form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
		}
	}
}
