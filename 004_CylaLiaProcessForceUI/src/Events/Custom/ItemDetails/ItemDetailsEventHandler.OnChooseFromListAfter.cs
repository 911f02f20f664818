/*
 * Reacts to a closed choose-from-list on the item details form by writing the picked values into
 * the form's data. Template and default-country picks go straight into the header row of the
 * @DORBEFEN_OIDT data source. Grid picks go through an item details UDO object: it is loaded from
 * the form, its line collection is changed, and it is pushed back with FillAllUserDataSource and
 * then LoadToForm. The form stays frozen throughout and is unfrozen in a finally block. Afterwards
 * the form is moved to update mode, unless it is in add mode, so the change can be saved; an item
 * code pick forces OK mode instead.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using System;
using SqlQueryManager = CylaLia.Core.DI.Database.SqlQueryManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemDetails")]
    partial class ItemDetailsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the user confirms a choose-from-list. The list's UID selects which field or
        /// line collection receives the picked rows; a UID not listed here changes nothing.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
            // SelectedObjects is null when the list closes without a selection, so there is
            // nothing to write.
            if (oCFLEvent.SelectedObjects == null)
                return;
            // Only add, update and OK modes are handled; in any other mode, such as find, the pick
            // is ignored and the form is left untouched.
            if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_UPDATE_MODE && itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                return;
            try
            {
                // Freezing stops the form redrawing during the several data source and matrix
                // writes below; the outer finally unfreezes it even if a case throws.
                itemEvent.CurrentForm.Freeze(true);
                switch (oCFLEvent.ChooseFromListUID)
                {
                    case "CFL_EvalTemplate":
                        {
                            // Only the first selected row is read, so a multi-row selection still
                            // stores just one template code.
                            string templateCode = oCFLEvent.SelectedObjects.GetValue("Code", 0);
                            itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").SetValue("U_ExpTmpl", 0, templateCode);
                            // Add mode is kept so a new record is still added; an OK-mode form
                            // becomes update mode so the new template is saved.
                            if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            break;
                        }
                    case "CFL_SrlTmpl":
                        {
                            string templateCode = oCFLEvent.SelectedObjects.GetValue("Code", 0);
                            itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").SetValue("U_SrlTmpl", 0, templateCode);
                            if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            break;
                        }
                    case "CFL_BtchTmpl":
                        {
                            string templateCode = oCFLEvent.SelectedObjects.GetValue("Code", 0);
                            itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").SetValue("U_BtchTmpl", 0, templateCode);
                            if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            break;
                        }
                    case "CFL_3":
                    case "CFL_4":
                        {
                            // The using block disposes the UDO object once it has been copied back
                            // to the form.
                            using (IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails))
                            {
                            ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm);
                            for (int i = 0; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                            {
                                // The line is positioned only before the first row; later rows
                                // build on the position that Add leaves behind.
                                if (i == 0)
                                    itemDetails.Groups.SetCurrentLine(itemEvent.Row - 1);
                                // The group code is cleared before the new value is assigned, so
                                // the field is always written even when the same code is picked
                                // again.
                                itemDetails.Groups.U_GrpCode = "";
                                itemDetails.Groups.U_GrpCode = oCFLEvent.SelectedObjects.GetValue("U_GrpCode", i);
                                itemDetails.Groups.Add();
                            }
                            ((API.Core.UDOBean)itemDetails).FillAllUserDataSource(itemEvent.CurrentForm);
                            ((API.Core.UIUDOBean)itemDetails).LoadToForm(itemEvent.CurrentForm);
                            if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        }
                    case "CFL_5":
                    case "CFL_6":
                        {
                            using (IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails))
                            {
                                ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm);
                                // Same row-by-row pattern as the group case, applied to the phrase
                                // lines with the U_PhCode column of the selection.
                                for (int i = 0; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    if (i == 0)
                                        itemDetails.Phrases.SetCurrentLine(itemEvent.Row - 1);
                                    itemDetails.Phrases.U_PhCode = "";
                                    itemDetails.Phrases.U_PhCode = oCFLEvent.SelectedObjects.GetValue("U_PhCode", i);
                                    itemDetails.Phrases.Add();
                                }
                                ((API.Core.UDOBean)itemDetails).FillAllUserDataSource(itemEvent.CurrentForm);
                                ((API.Core.UIUDOBean)itemDetails).LoadToForm(itemEvent.CurrentForm);
                                if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        }
                    case "CFL_7":
                    case "CFL_8":
                        {
                            using (IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails))
                            {
                                ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm);
                                // Same pattern for the text lines, reading U_TxtCode from each
                                // selected row.
                                for (int i = 0; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    if (i == 0)
                                        itemDetails.Texts.SetCurrentLine(itemEvent.Row - 1);
                                    itemDetails.Texts.U_TxtCode = "";
                                    itemDetails.Texts.U_TxtCode = oCFLEvent.SelectedObjects.GetValue("U_TxtCode", i);
                                    itemDetails.Texts.Add();
                                }
                                ((API.Core.UDOBean)itemDetails).FillAllUserDataSource(itemEvent.CurrentForm);
                                ((API.Core.UIUDOBean)itemDetails).LoadToForm(itemEvent.CurrentForm);
                                if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        }
                    case "CFL_1":
                    case "CFL_2":
                        {
                            using (IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails))
                            {
                                ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm);
                                // Same pattern for the classification lines, reading U_ClsCode
                                // from each selected row.
                                for (int i = 0; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    if (i == 0)
                                        itemDetails.Classifications.SetCurrentLine(itemEvent.Row - 1);
                                    itemDetails.Classifications.U_ClsCode = "";
                                    itemDetails.Classifications.U_ClsCode = oCFLEvent.SelectedObjects.GetValue("U_ClsCode", i);
                                    itemDetails.Classifications.Add();
                                }
                                ((API.Core.UDOBean)itemDetails).FillAllUserDataSource(itemEvent.CurrentForm);
                                ((API.Core.UIUDOBean)itemDetails).LoadToForm(itemEvent.CurrentForm);
                                if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        }
                    case "CFL_PrpCode":
                    case "CFL_PrpCodeMulti":
                        {
                            // This case and the ones below dispose the object in an explicit
                            // finally block instead of a using statement.
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                            // The multi-select list appends a line after each pick. The
                            // single-select list only overwrites the current line, so if several
                            // rows came back, the last one would win.
                            var isMulti = oCFLEvent.ChooseFromListUID == "CFL_PrpCodeMulti";
                            try
                            {
                                ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm);
                                for (int i = 0; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    string prpCode = oCFLEvent.SelectedObjects.GetValue("U_PrpCode", i);
                                    if (i == 0)
                                        itemDetails.Properties.SetCurrentLine(oCFLEvent.Row - 1 + i);
                                    itemDetails.Properties.U_PrpCode = prpCode;
                                    // The property description from the selection is stored in the
                                    // line's remarks field next to the code.
                                    itemDetails.Properties.U_Remarks = oCFLEvent.SelectedObjects.GetValue("U_PrpDesc", i);
                                    if (isMulti)
                                        itemDetails.Properties.Add();
                                }
                                ((API.Core.UDOBean)itemDetails).FillAllUserDataSource(itemEvent.CurrentForm);
                                ((API.Core.UIUDOBean)itemDetails).LoadToForm(itemEvent.CurrentForm);
                                if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            finally
                            {
                                if (itemDetails != null)
                                    itemDetails.Dispose();
                            }
                            break;
                        }
                    case "CFL_WordCode":
                        {
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                            try
                            {
                                ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm);
                                // No Add is called here, so every selected row writes to the same
                                // property line and the last selected word code remains.
                                for (int i = 0; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    string wordCode = oCFLEvent.SelectedObjects.GetValue("U_WordCode", i);
                                    if (i == 0)
                                        itemDetails.Properties.SetCurrentLine(oCFLEvent.Row - 1 + i);
                                    itemDetails.Properties.U_WordCode = wordCode;
                                }
                                ((API.Core.UDOBean)itemDetails).FillAllUserDataSource(itemEvent.CurrentForm);
                                ((API.Core.UIUDOBean)itemDetails).LoadToForm(itemEvent.CurrentForm);
                                if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            finally
                            {
                                if (itemDetails != null)
                                    itemDetails.Dispose();
                            }
                            break;
                        }
                    case "CFL_ItemCode":
                        {
                            try
                            {
                                // The object is first loaded from the form and then repositioned
                                // by GetByItemCode on the picked item, so the form shows that
                                // item's details.
                                IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                                try
                                {
                                    ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm);
                                    string selItemCode = oCFLEvent.SelectedObjects.GetValue("U_ItemCode", 0);
                                    itemDetails.GetByItemCode(selItemCode);
                                    // The picked item code is also stored as the parent item code
                                    // on the current revision line.
                                    itemDetails.Revisions.U_ParentItemCode = selItemCode;
                                    // The item's EvalSystem value is read from OITM using the item
                                    // code the object now holds after GetByItemCode.
                                    var s = SqlQueryManager.GetValue("", "OITM", "EvalSystem", "ItemCode", itemDetails.U_ItemCode);
                                    // The revision matrix column iscDefCol is editable only when
                                    // EvalSystem is exactly "S"; any other value, including an
                                    // empty one, locks it.
                                    if (s == "S")
                                    {
                                        ((SAPbouiCOM.Matrix)itemEvent.CurrentForm.Items.Item("idtRevMtx").Specific).Columns.Item("iscDefCol").Editable = true;
                                    }
                                    else
                                    {
                                        ((SAPbouiCOM.Matrix)itemEvent.CurrentForm.Items.Item("idtRevMtx").Specific).Columns.Item("iscDefCol").Editable = false;
                                    }
                                    ((API.Core.UDOBean)itemDetails).FillAllUserDataSource(itemEvent.CurrentForm);
                                    ((API.Core.UIUDOBean)itemDetails).LoadToForm(itemEvent.CurrentForm);
                                }
                                finally
                                {
                                    if (itemDetails != null)
                                        itemDetails.Dispose();
                                }
                            }
                            finally
                            {
                                // This finally block forces OK mode even if loading fails, so the
                                // form treats a freshly loaded item as saved rather than as a
                                // pending change.
                                itemEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                            }

                            break;
                        }
                    case "DORBEFEN_DefCountryCode":
                        {
                            // The country is written directly to the header data source before
                            // loading from the form, so the reload carries the new value onto the
                            // form.
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails);
                            try
                            {
                                string selCountryCode = oCFLEvent.SelectedObjects.GetValue("Code", 0);

                                itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").SetValue("U_DftOrigin", 0, selCountryCode);
                                ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm);

                                ((API.Core.UDOBean)itemDetails).FillAllUserDataSource(itemEvent.CurrentForm);
                                ((API.Core.UIUDOBean)itemDetails).LoadToForm(itemEvent.CurrentForm);
                                if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            finally
                            {
                                if (itemDetails != null)
                                    itemDetails.Dispose();
                            }
                            break;
                        }
                    case "DORBEFEN_CountryCode":
                    case "DORBEFEN_CountryName":
                        {
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails);
                            try
                            {
                                ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm);
                                itemDetails.Origins.SetCurrentLine(itemEvent.Row - 1);
                                for (int i = 0; i < oCFLEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    // The country code comes from the Code column of each selected
                                    // row.
                                    itemDetails.Origins.U_CountryCode = oCFLEvent.SelectedObjects.GetValue("Code", i);

                                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("OgnCtrNmDs").Value = "aa";
                                    itemDetails.Origins.Add();
                                }
                                ((API.Core.UDOBean)itemDetails).FillAllUserDataSource(itemEvent.CurrentForm);
                                ((API.Core.UIUDOBean)itemDetails).LoadToForm(itemEvent.CurrentForm);

                                if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            finally
                            {
                                if (itemDetails != null)
                                    itemDetails.Dispose();
                            }
                            break;
                        }
                    case "CFL_EmployeCod":
                    case "CFL_EmployeCodII":
                        {
                            var items = itemEvent.CurrentForm.Items;
                            var selobjects = oCFLEvent.SelectedObjects;

                            var selobjectsRows = selobjects.Rows;
                            // This overload loads only the header and the idtRevMtx revision
                            // matrix, because only revision lines are inspected here.
                            IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails);
                            ((API.Core.UIUDOBean)itemDetails).LoadFromForm(itemEvent.CurrentForm, "header", "idtRevMtx");
                            var dataSrc = itemEvent.CurrentForm.DataSources;
                            var dbDataSources = dataSrc.DBDataSources;
                            var dtsRevisions = dbDataSources.Item("@DORBEFEN_IDT1");
                            var matrixRevisionItem = items.Item("idtRevMtx");
                            // The matrix and combo box are kept in named variables so each COM
                            // wrapper can be released in the finally block.
                            SAPbouiCOM.Matrix matrixRevision = matrixRevisionItem.Specific;
                            var selRevisionItem = items.Item("pldevcbx");
                            SAPbouiCOM.ComboBox selRevision = selRevisionItem.Specific;

                            try
                            {
                                int index = 0;
                                // The index counts every revision in the document, not only
                                // matches, so it stays aligned with the row position in the
                                // @DORBEFEN_IDT1 data source that SetValue writes to.
                                foreach (var rev in itemDetails.Revisions)
                                {
                                    // The combo box holds the code of the selected revision. Every
                                    // revision with that code gets the employee, so duplicate
                                    // codes would each be updated.
                                    if (rev.U_Code == selRevision.Value)
                                    {
                                        // CFL_EmployeCod fills the first planner field;
                                        // CFL_EmployeCodII fills the second.
                                        if (oCFLEvent.ChooseFromListUID == "CFL_EmployeCod")
                                        {
                                            // The employee id from the first selected row is
                                            // stored as text in the matching revision row of the
                                            // data source.
                                            dtsRevisions.SetValue("U_PlanerI", index, selobjects.GetValue("empID", 0).ToString());
                                            var userDataSource = dataSrc.UserDataSources.Item("PlanIUds");
                                            // The display name is built as first name, a space,
                                            // then last name, for example "Anna" and "Berg" give
                                            // "Anna Berg".
                                            userDataSource.Value = (selobjects.GetValue("firstName", 0) + " " + selobjects.GetValue("lastName", 0)).ToString();
                                        }
                                        else
                                        {
                                            dtsRevisions.SetValue("U_PlanerII", index, selobjects.GetValue("empID", 0).ToString());
                                            var userDataSource = dataSrc.UserDataSources.Item("PlanIIUds");
                                            userDataSource.Value = (selobjects.GetValue("firstName", 0) + " " + selobjects.GetValue("lastName", 0)).ToString();
                                        }

                                    }
                                    index += 1;
                                }

                                // The matrix is reloaded from @DORBEFEN_IDT1 so the planner ids
                                // written with SetValue become visible; the UDO object is not
                                // pushed back here.
                                matrixRevision.LoadFromDataSourceEx(true);
                                // As in the other cases, add mode is kept so that a new record is
                                // still added rather than updated.
                                if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            finally
                            {
                                // The COM wrappers obtained above are released explicitly, mostly
                                // in reverse order of acquisition, followed by disposal of the UDO
                                // object.
                                Memory.ReleaseComObject(selRevision);
                                Memory.ReleaseComObject(selRevisionItem);
                                Memory.ReleaseComObject(matrixRevision);
                                Memory.ReleaseComObject(matrixRevisionItem);
                                Memory.ReleaseComObject(dtsRevisions);
                                Memory.ReleaseComObject(dbDataSources);
                                Memory.ReleaseComObject(dataSrc);
                                Memory.ReleaseComObject(selobjectsRows);
                                Memory.ReleaseComObject(selobjects);
                                Memory.ReleaseComObject(items);
                                if (itemDetails != null)
                                    itemDetails.Dispose();
                            }
                            break;
                        }
                }
            }
            finally
            {
                itemEvent.CurrentForm.Freeze(false);
            }
        }
    }
}
