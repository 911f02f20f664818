/*
 * Handles context-menu clicks on the license plate form. Before a remove click it deletes an item
 * master record keyed by the plate code. After a click it edits the Items, batchNum or serialNum
 * matrix through a license plate document object. Each branch creates a new document through the
 * factory, fills it from the form, changes its child rows and writes it back, so the open form is
 * the only state carried between steps. Register and unregister entries are handled inside the
 * serialNum branch, which then clears the stored form uid and removes those two submenus from menu
 * "1280".
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Custom.LicensePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
	class LicensePlateConstontextMenuEventHandler : ApplicationContextMenuEvent
	{
		/// <summary>
		/// Runs before the click is processed, so the plate code is read while the form still shows
		/// the document being removed. Other menu ids pass through untouched.
		/// </summary>
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			try
			{
				if (menuEvent.MenuUID.Equals("1283")) //remove
				{
					// The cast gives null when the factory result is not an ILicencePlate, and the
					// handler then returns without deleting anything.
					var prlUDO = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicencePlate) as ILicencePlate);
					if (prlUDO == null)
						return;
					(prlUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
					string itemCode = prlUDO.Code;
					DeleteItemMasterData(itemCode);
				}

			}
			catch (Exception exc)
			{
				throw;
			}
		}
		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			try
			{
				// The event type, matrix uid and row number are all derived from the same menu
				// event, and the matrix uid picks which grid and data table are edited.
				var eventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
				string matrixUid = MatrixContextMenuManager.GetMatrixUid(menuEvent);
				if (matrixUid.Equals("Items"))
				{
					int rowNumber = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
					switch (eventType)
					{
						case MatrixContextMenuManager.ContextMenuEventType.AddRow:
							// For the Items matrix, row insertion and deletion are left to
							// MatrixContextMenuManager, and the context menu is disposed right
							// after either action.
							MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicencePlate) as ILicencePlate);
							MatrixContextMenuManager.DisposeContextMenu(menuEvent);
							break;
						case MatrixContextMenuManager.ContextMenuEventType.Delete:
							MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicencePlate) as ILicencePlate);
							MatrixContextMenuManager.DisposeContextMenu(menuEvent);
							break;
						default:
							break;
					}
				}
				else if (matrixUid.Equals("batchNum"))
				{
					int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
					// A row number of -1 means no matrix row is selected, and the handler returns
					// without touching the document.
					if (rowNo == -1)
						return;
					ILicencePlate udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicencePlate) as ILicencePlate;
					(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
					// The BatchNumbers data table backs the batch grid, so its rows are read by
					// the same zero-based index as the matrix row.
					DataTable dt = menuEvent.CurrentForm.DataSources.DataTables.Item("BatchNumbers");
					switch (eventType)
					{
						case MatrixContextMenuManager.ContextMenuEventType.AddRow:
							// The selected row must exist in the data table: with 3 rows, rowNo 3
							// gives 4 > 3 and the case stops.
							if (rowNo + 1 > dt.Rows.Count)
								break;
							dynamic lplItmCode = dt.GetValue("U_LplItmsCode", rowNo);
							dynamic lplBNCode = dt.GetValue("U_LplBatchNumCode", rowNo);
							// The item code and batch code from the grid row locate the matching
							// row in the document's batch collection, and -1 means no match, so
							// nothing is inserted.
							int addRowIndex = LicensePlateHelper.GetBatchNumbersRowNumber(udo, udo.U_LplCode, lplItmCode, lplBNCode);
							if (addRowIndex == -1)
								break;
							// The new row becomes the current line before the document is written
							// back, so the form shows the inserted position.
							udo.BatchNumbers.AddRowAtPos(addRowIndex);
							udo.BatchNumbers.SetCurrentLine(addRowIndex);
							(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
							LicensePlateHelper.RefreshSelectedItem(menuEvent.CurrentForm);
							// One empty row is appended to the grid's data table after the
							// refresh.
							dt.Rows.Add(1);
							// A form in add mode keeps that mode, and any other form is switched
							// to update mode so the change is saved when confirmed.
							if (menuEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
								break;
							menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
							break;
						case MatrixContextMenuManager.ContextMenuEventType.Delete:
							if (rowNo + 1 > dt.Rows.Count)
								break;
							dynamic lplItmCode1 = dt.GetValue("U_LplItmsCode", rowNo);
							dynamic lplBNCode1 = dt.GetValue("U_LplBatchNumCode", rowNo);
							int delRowIndex = LicensePlateHelper.GetBatchNumbersRowNumber(udo, udo.U_LplCode, lplItmCode1, lplBNCode1);
							if (delRowIndex == -1)
								break;
							udo.BatchNumbers.DelRowAtPos(delRowIndex);
							(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
							// Freezing suspends redraw while the grid is refreshed and its table
							// extended, and it is lifted once that is done.
							menuEvent.CurrentForm.Freeze(true);
							LicensePlateHelper.RefreshSelectedItem(menuEvent.CurrentForm);
							dt.Rows.Add(1);
							menuEvent.CurrentForm.Freeze(false);
							if (menuEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
								break;
							menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
							break;
						default:
							break;
					}
				}
				else if (matrixUid.Equals("serialNum"))
				{
					int rowNumber = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
					if (rowNumber == -1)
						return;
					ILicencePlate udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicencePlate) as ILicencePlate;
					(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
					DataTable dt = menuEvent.CurrentForm.DataSources.DataTables.Item("SerialNumbers");
					switch (eventType)
					{
						case MatrixContextMenuManager.ContextMenuEventType.AddRow:
							// Same index check as in the batch grid, against the SerialNumbers
							// data table.
							if (rowNumber + 1 > dt.Rows.Count)
								break;
							dynamic lplItmCode = dt.GetValue("U_LplItmsCode", rowNumber);
							dynamic lplBNCode = dt.GetValue("U_LplSerialNumCode", rowNumber);
							int addRowIndex = LicensePlateHelper.GetBatchNumbersRowNumber(udo, udo.U_LplCode, lplItmCode, lplBNCode);
							if (addRowIndex == -1)
								break;
							udo.SerialNumbers.AddRowAtPos(addRowIndex);
							udo.SerialNumbers.SetCurrentLine(addRowIndex);
							(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
							LicensePlateHelper.RefreshSelectedItem(menuEvent.CurrentForm);
							dt.Rows.Add(1);
							if (menuEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
								break;
							menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
							break;
						case MatrixContextMenuManager.ContextMenuEventType.Delete:
							if (rowNumber + 1 > dt.Rows.Count)
								break;
							dynamic lplItmCode1 = dt.GetValue("U_LplItmsCode", rowNumber);
							dynamic lplBNCode1 = dt.GetValue("U_LplSerialNumCode", rowNumber);
							// The serial lookup takes the item code and serial code from the
							// selected row to find the document row to remove.
							int delRowIndex = LicensePlateHelper.GetSerialNumbersRowNumbers(udo, udo.U_LplCode, lplItmCode1, lplBNCode1);
							if (delRowIndex == -1)
								break;
							udo.SerialNumbers.DelRowAtPos(delRowIndex);
							(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
							menuEvent.CurrentForm.Freeze(true);
							LicensePlateHelper.RefreshSelectedItem(menuEvent.CurrentForm);
							dt.Rows.Add(1);
						    var form = menuEvent.CurrentForm;
						    var uDocument = udo;
                            // Each serial stands for one unit, so the integer overload returns one
                            // unit from selected to left on the matching item.
                            SetItemQuantity(form, uDocument, (int)lplItmCode1);
							menuEvent.CurrentForm.Freeze(false);
							if (menuEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
								break;
							menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
							break;
						default:
							break;
					}
					#region registration
					// Registration loads the document, calls Register and writes it back. It then
					// sets update mode and clicks item "1" so the form commits, returns to OK mode
					// and enables the warehouse field.
					if (menuEvent.MenuUID == "lplRegCtm")
					{
						var form = menuEvent.CurrentForm;
						try
						{
							form.Freeze(true);
							var plateUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicencePlate) as ILicencePlate;
							(plateUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
							plateUdo.Register();
							(plateUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
							form.Mode = BoFormMode.fm_UPDATE_MODE;
							menuEvent.CurrentForm.Items.Item("1").Click();
							form.Mode = BoFormMode.fm_OK_MODE;
							form.Items.Item("lplWhsCode").Enabled = true;
						}
						catch (Exception exc)
						{
							// Freezing is lifted in the finally block, so a failed registration
							// does not leave the form frozen.
							throw exc;
						}
						finally
						{
							form.Freeze(false);
						}
					}
					#endregion
					#region unregistration
					if (menuEvent.MenuUID == "lplUnrCtm")
					{
						// The form is found by the uid the initializer stored, while the document
						// is still read from and written to the current form, and the warehouse
						// field is disabled afterward.
						var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(LicensePlateConstontextMenuInitializer.LicensePlateFormUid);
						try
						{
							form.Freeze(true);
							var plateUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicencePlate) as ILicencePlate;
							(plateUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
							plateUdo.Unregister();
							(plateUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(menuEvent.CurrentForm);
							form.Mode = BoFormMode.fm_UPDATE_MODE;
							menuEvent.CurrentForm.Items.Item("1").Click();
							form.Mode = BoFormMode.fm_OK_MODE;
							form.Items.Item("lplWhsCode").Enabled = false;
						}
						catch (Exception exc)
						{
							throw exc;
						}
						finally
						{
							form.Freeze(false);
						}
					}
					#endregion
					// Clearing the stored uid and removing both submenus keeps them from
					// reappearing in the next context menu. Any error during removal is discarded.
					LicensePlateConstontextMenuInitializer.LicensePlateFormUid = string.Empty;
					try
					{
						var menu = ConnectionHolder.Application.Menus.Item("1280");
						if (menu.SubMenus.Exists("lplRegCtm"))
							menu.SubMenus.RemoveEx("lplRegCtm");
						if (menu.SubMenus.Exists("lplUnrCtm"))
							menu.SubMenus.RemoveEx("lplUnrCtm");
					}
					catch (Exception)
					{
					}
				}
			}
			catch (Exception exc)
			{
				throw;
			}
		}
        /// <summary>
        /// Takes the quantity of the first batch row whose batch code matches, or 0 if none does,
        /// and moves it from selected to left on the first matching item row. Example: QtySel 10,
        /// QtyLeft 2, batch qty 4 gives 6 and 6. The form is updated only if an item matched.
        /// </summary>
        private void SetItemQuantity(Form form, ILicencePlate licensePlateUDO, dynamic lplItmsCode, dynamic lplBatchNumCode)
        {
            double selected = 0;
            foreach (var batchNumber in licensePlateUDO.BatchNumbers)
                if (batchNumber.U_LplBatchNumCode == lplBatchNumCode)
                {
                    selected = batchNumber.U_Qty;
                    break;
                }
            foreach (var item in licensePlateUDO.Items)
                if (item.U_LplItmsCode == lplItmsCode)
                {
                    item.U_QtySel -= selected;
                    item.U_QtyLeft += selected;
                    (licensePlateUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    break;
                }
        }
        /// <summary>
        /// Moves one unit back per call: QtySel 5 and QtyLeft 0 become 4 and 1 on the first item
        /// row with that code.
        /// </summary>
        private void SetItemQuantity(Form form, ILicencePlate licensePlateUDO, int lplItmsCode)
        {
            foreach (var item in licensePlateUDO.Items)
                if (item.U_LplItmsCode == lplItmsCode)
                {
                    item.U_QtyLeft += 1;
                    item.U_QtySel -= 1;
                    (licensePlateUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    break;
                }
        }

        /// <summary>
        /// The item key is the configured prefix joined to the plate code, for example prefix "LP"
        /// and code "001" give "LP001". Nothing happens if the business object cannot be cast to
        /// Items.
        /// </summary>
        private void DeleteItemMasterData(string itemCode)
		{
			SAPbobsCOM.Items itemMasterData = CylaLia.Core.Connection.ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oItems) as SAPbobsCOM.Items;
			if (itemMasterData == null)
				return;
			itemCode = string.Concat(GetLicensePlatePrefix(), itemCode);

			itemMasterData.GetByKey(itemCode);
			itemMasterData.Remove();
		}
        private static string GetLicensePlatePrefix()
        {
            try
            {
                // Reads U_LplPrefix from record "1" of the DORBEFEN_Config general service.
                var cs = Core.Connection.ConnectionHolder.Company.GetCompanyService().GetGeneralService("DORBEFEN_Config");
                var srvDataParams = cs.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams) as GeneralDataParams;
                // An empty prefix is returned when the params object cannot be cast, so the plate
                // code alone becomes the item key.
                if (srvDataParams == null)
                    return string.Empty;
                srvDataParams.SetProperty("Code", "1");
                var generalData = cs.GetByParams(srvDataParams);

                return (string)generalData.GetProperty("U_LplPrefix");
            }
            catch (Exception e)
            {
                // Any failure while reading the setting is rethrown with a fixed message and the
                // original exception kept as the inner exception.
                throw new Exception("An unexpected error occurred during getting License Plates' Prefix value.", e);
            }
        }
    }
}
