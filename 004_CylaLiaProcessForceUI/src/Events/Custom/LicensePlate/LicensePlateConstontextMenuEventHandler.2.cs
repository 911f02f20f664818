/*
 * Handles right-click menu commands on the license plate form by changing a license plate document
 * that is rebuilt from the form and then written back to it. The before-click handler acts on one
 * menu only: it deletes the item master record whose code is a configured prefix plus the plate's
 * code. The after-click handler branches on the matrix the menu was opened on: Items rows go to
 * MatrixContextMenuManager, while batchNum and serialNum rows are matched by item and batch or
 * serial code to a document line that is inserted or removed. The serialNum branch also runs the
 * register and unregister commands, then clears the form UID kept in
 * LicensePlateConstontextMenuInitializer and removes both custom submenu entries.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.UI.Events.Custom.LicensePlate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using DataTable = SAPbouiCOM.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    /// <summary>
    /// Keeps no state of its own; the only shared value it reads and clears is
    /// LicensePlateConstontextMenuInitializer.LicensePlateFormUid.
    /// </summary>
    internal class LicensePlateConstontextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only menu "1283" is acted on; any other menu passes through. BubbleEvent is passed by
        /// value, so this method cannot cancel the action.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.Equals("1283"))
            {
                // A fresh document is built and filled from the form, so the code comes from what
                // the form shows at click time rather than from a stored record.
                var licensePlateUDO =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
                // If the factory result is not an ILicencePlate, nothing is deleted.
                if (licensePlateUDO == null)
                {
                    return;
                }
                licensePlateUDO.LoadFromForm(menuEvent.CurrentForm);
                var code = licensePlateUDO.Code;
                // For example, prefix "LP-" and plate code "0005" make the item code "LP-0005",
                // which is then looked up and removed.
                DeleteItemMasterData(code);
            }
        }

        /// <summary>
        /// Each branch builds its own document from the current form, so no document state carries
        /// over between clicks.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var contextMenuEventType =
                MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
            var matrixUid = MatrixContextMenuManager.GetMatrixUid(menuEvent);
            // For the Items matrix, adding or deleting the row is handed to
            // MatrixContextMenuManager, and the context menu is disposed after that.
            if (matrixUid.Equals("Items"))
            {
                var matrixRowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    var licensePlateUDO =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
                    MatrixContextMenuManager.AddRow(menuEvent, licensePlateUDO);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    var licensePlateUDO =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
                    MatrixContextMenuManager.DeleteRow(menuEvent, licensePlateUDO);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            else if (matrixUid.Equals("batchNum"))
            {
                // A value of -1 means no row was resolved from the event, and the branch stops
                // before anything is loaded.
                var offset = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                if (offset == -1) return;

                var licensePlateUDO =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
                licensePlateUDO.LoadFromForm(menuEvent.CurrentForm);
                // The "BatchNumbers" data table backs the batchNum matrix; its row at offset
                // supplies the item code and batch code that are used to find the matching
                // document line.
                var __dataTable = menuEvent.CurrentForm.DataSources.DataTables.Item("BatchNumbers");

                if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // Offset must index an existing row. With 3 rows, offsets 0 to 2 pass and
                    // offset 3 fails, because 3 + 1 <= 3 is false.
                    if ((offset + 1) <= __dataTable.Rows.Count)
                    {
                        dynamic itemCode = __dataTable.GetValue("U_LplItmsCode", offset);
                        dynamic batchCode = __dataTable.GetValue("U_LplBatchNumCode", offset);
                        // Finds the document line that matches the plate code, item code and batch
                        // code; -1 means no match, and then the form and mode stay unchanged.
                        int resultSet = LicensePlateHelper.GetBatchNumbersRowNumber(licensePlateUDO, licensePlateUDO.U_LplCode, itemCode, batchCode);
                        if (resultSet != -1)
                        {
                            // The new line is inserted at the matched position and made current
                            // before the document is written back, so the form shows it.
                            licensePlateUDO.BatchNumbers.AddRowAtPos(resultSet);
                            licensePlateUDO.BatchNumbers.SetCurrentLine(resultSet);
                            licensePlateUDO.LoadToForm(menuEvent.CurrentForm);
                            LicensePlateHelper.RefreshSelectedItem(menuEvent.CurrentForm);
                            __dataTable.Rows.Add();
                            // In any mode other than add, the form switches to update so the
                            // change can be saved; in add mode the mode is kept so the record is
                            // still created.
                            if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                else if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    if ((offset + 1) <= __dataTable.Rows.Count)
                    {
                        dynamic itemCode = __dataTable.GetValue("U_LplItmsCode", offset);
                        dynamic batchCode = __dataTable.GetValue("U_LplBatchNumCode", offset);
                        int resultSet = LicensePlateHelper.GetBatchNumbersRowNumber(licensePlateUDO, licensePlateUDO.U_LplCode, itemCode, batchCode);
                        if (resultSet != -1)
                        {
                            // Removes the matched line, writes the document back to the form, and
                            // then refreshes the selection with redraw suspended.
                            licensePlateUDO.BatchNumbers.DelRowAtPos(resultSet);
                            licensePlateUDO.LoadToForm(menuEvent.CurrentForm);
                            menuEvent.CurrentForm.Freeze(true);
                            LicensePlateHelper.RefreshSelectedItem(menuEvent.CurrentForm);
                            __dataTable.Rows.Add();
                            menuEvent.CurrentForm.Freeze(false);
                            if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            else if (matrixUid.Equals("serialNum"))
            {
                var offset = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                if (offset == -1) return;

                var licensePlateUDO =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
                licensePlateUDO.LoadFromForm(menuEvent.CurrentForm);
                // The "SerialNumbers" data table backs the serialNum matrix; its item code and
                // serial code at offset select the document line.
                var _dataTable = menuEvent.CurrentForm.DataSources.DataTables.Item("SerialNumbers");

                if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    if ((offset + 1) <= _dataTable.Rows.Count)
                    {
                        dynamic itemCode = _dataTable.GetValue("U_LplItmsCode", offset);
                        dynamic sNumCode = _dataTable.GetValue("U_LplSerialNumCode", offset);
                        int resultSet = LicensePlateHelper.GetBatchNumbersRowNumber(licensePlateUDO, licensePlateUDO.U_LplCode, itemCode, sNumCode);
                        if (resultSet != -1)
                        {
                            licensePlateUDO.SerialNumbers.AddRowAtPos(resultSet);
                            licensePlateUDO.SerialNumbers.SetCurrentLine(resultSet);
                            licensePlateUDO.LoadToForm(menuEvent.CurrentForm);
                            LicensePlateHelper.RefreshSelectedItem(menuEvent.CurrentForm);
                            _dataTable.Rows.Add();
                            if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                else if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    if ((offset + 1) <= _dataTable.Rows.Count)
                    {
                        dynamic itemCode = _dataTable.GetValue("U_LplItmsCode", offset);
                        dynamic sNumCode = _dataTable.GetValue("U_LplSerialNumCode", offset);
                        // Deletion matches the line through GetSerialNumbersRowNumbers with the
                        // same four kinds of argument.
                        int resultSet = LicensePlateHelper.GetSerialNumbersRowNumbers(licensePlateUDO, licensePlateUDO.U_LplCode, itemCode, sNumCode);
                        if (resultSet != -1)
                        {
                            licensePlateUDO.SerialNumbers.DelRowAtPos(resultSet);
                            licensePlateUDO.LoadToForm(menuEvent.CurrentForm);
                            menuEvent.CurrentForm.Freeze(true);
                            LicensePlateHelper.RefreshSelectedItem(menuEvent.CurrentForm);
                            _dataTable.Rows.Add();
                            // Moves one unit back on the matching Items line. For example,
                            // selected 5 and left 2 become selected 4 and left 3. The cast to int
                            // selects the three-argument overload.
                            SetItemQuantity(menuEvent.CurrentForm, licensePlateUDO, (int)itemCode);
                            menuEvent.CurrentForm.Freeze(false);
                            if (menuEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }

                // This register command is checked only inside the serialNum branch, so it runs
                // only when the resolved matrix UID is "serialNum".
                if (menuEvent.MenuUID == "lplRegCtm")
                {
                    var aForm = menuEvent.CurrentForm;

                    try
                    {
                        // The form stays frozen for the whole sequence, and the finally block
                        // unfreezes it even if Register or the save fails.
                        aForm.Freeze(true);
                        var licensePlateDocument =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
                        licensePlateDocument.LoadFromForm(menuEvent.CurrentForm);
                        licensePlateDocument.Register();
                        licensePlateDocument.LoadToForm(menuEvent.CurrentForm);
                        // The mode is set to update so that clicking item "1" submits the changes;
                        // afterwards the mode is set to OK and the warehouse field is enabled.
                        aForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        menuEvent.CurrentForm.Items.Item("1").Click();
                        aForm.Mode = BoFormMode.fm_OK_MODE;
                        aForm.Items.Item("lplWhsCode").Enabled = true;
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown so the caller sees the failure after the
                        // finally block has unfrozen the form.
                        throw ex;
                    }
                    finally
                    {
                        aForm.Freeze(false);
                    }
                }

                // Mirrors the register path with Unregister. The form frozen and switched here is
                // looked up by the stored UID, while the document reads from and writes to
                // menuEvent.CurrentForm. The warehouse field ends up disabled.
                if (menuEvent.MenuUID == "lplUnrCtm")
                {
                    var aForm = ConnectionHolder.Application.Forms.Item(LicensePlateConstontextMenuInitializer.LicensePlateFormUid);
                    try
                    {
                        aForm.Freeze(true);
                        var licensePlateDocument =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
                        licensePlateDocument.LoadFromForm(menuEvent.CurrentForm);
                        licensePlateDocument.Unregister();
                        licensePlateDocument.LoadToForm(menuEvent.CurrentForm);
                        aForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        menuEvent.CurrentForm.Items.Item("1").Click();
                        aForm.Mode = BoFormMode.fm_OK_MODE;
                        aForm.Items.Item("lplWhsCode").Enabled = false;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        aForm.Freeze(false);
                    }
                }
                // The stored form UID is cleared after every serialNum event, whichever menu was
                // clicked, so a later event does not reuse it.
                LicensePlateConstontextMenuInitializer.LicensePlateFormUid = string.Empty;
                try
                {
                    // Removes the two custom entries from the submenus of menu "1280" if they
                    // exist; any error is swallowed so this cleanup never interrupts the event.
                    var con = ConnectionHolder.Application.Menus.Item("1280");
                    if (con.SubMenus.Exists("lplRegCtm")) con.SubMenus.RemoveEx("lplRegCtm");
                    if (con.SubMenus.Exists("lplUnrCtm")) con.SubMenus.RemoveEx("lplUnrCtm");
                }
                catch (Exception)
                {
                    /* This is an emty block intentionally */
                }
            }
        }

        private void SetItemQuantity(Form form, ILicencePlate licensePlateUDO, dynamic lplItmsCode, dynamic lplBatchNumCode)
        {

            double quantity = 0;

            foreach (var item in licensePlateUDO.BatchNumbers)
            {
                if (item.U_LplBatchNumCode == lplBatchNumCode)
                {
                    quantity = item.U_Qty;
                    break;
                }
            }

            foreach (var item in licensePlateUDO.Items)
            {
                if (item.U_LplItmsCode == lplItmsCode)
                {
                    item.U_QtySel -= quantity;
                    item.U_QtyLeft += quantity;
                    licensePlateUDO.LoadToForm(form);
                    break;
                }
            }
        }

        /// <summary>
        /// Only the first Items line with a matching code is changed, and the form is reloaded from
        /// the document. With no match, nothing changes.
        /// </summary>
        private void SetItemQuantity(Form form, ILicencePlate licensePlateUDO, int lplItmsCode)
        {
            foreach (var item in licensePlateUDO.Items)
            {
                if (item.U_LplItmsCode == lplItmsCode)
                {
                    item.U_QtyLeft += 1;
                    item.U_QtySel -= 1;
                    licensePlateUDO.LoadToForm(form);
                    break;
                }
            }
        }

        /// <summary>
        /// Looks up the item master record by prefix plus plate code and removes it; if the company
        /// object does not return Items, the method returns without doing anything.
        /// </summary>
        private void DeleteItemMasterData(string itemCode)
        {
            var item = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oItems) as SAPbobsCOM.Items;
            if (item == null)
            {
                return;
            }
            // Errors while reading the prefix propagate, so in that case no item is looked up or
            // removed.
            itemCode = GetLicensePlatePrefix() + itemCode;
            item.GetByKey(itemCode);
            item.Remove();
        }

        /// <summary>
        /// Reads U_LplPrefix from the "DORBEFEN_Config" record with Code "1"; any failure is
        /// wrapped in a new Exception that keeps the original as its inner exception.
        /// </summary>
        private static string GetLicensePlatePrefix()
        {
            try
            {
                var generalService = ConnectionHolder.Company.GetCompanyService().GetGeneralService("DORBEFEN_Config");
                var generalParams = generalService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams) as GeneralDataParams;
                if (generalParams == null)
                {
                    // Without a params object the prefix is empty, so the plain plate code is used
                    // as the item code.
                    return string.Empty;
                }
                generalParams.SetProperty("Code", "1");
                var generalData = generalService.GetByParams(generalParams);
                return generalData.GetProperty("U_LplPrefix");
            }
            catch (Exception exception)
            {
                throw new Exception("An unexpected error occurred during getting License Plates' Prefix value.",
                    exception);
            }
        }
    }
    
}
