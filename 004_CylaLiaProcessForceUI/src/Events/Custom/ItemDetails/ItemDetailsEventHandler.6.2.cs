/*
 * Copies the rows picked in a choose-from-list into the item-details record shown on the
 * DORBEFEN_ItemDetails form. Each call checks the form mode, freezes the form and switches on the
 * UID of the list that fired. Header fields are written straight into the @DORBEFEN_OIDT data
 * source. Grid rows go through an IItemDetails document from UdoFactoryClass, which is loaded from
 * the form, changed line by line, then written back with FillAllUserDataSource and LoadToForm in
 * that order. Most cases then move an OK-mode form to update mode, the item-code pick forces OK
 * mode, and the planner picks write @DORBEFEN_IDT1 directly and reload the matrix.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Tools;
using Column = SAPbouiCOM.Column;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{

    [EnableEvent("DORBEFEN_ItemDetails")]

    class ItemDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after the user confirms a choose-from-list. FormUID is not read: the form comes
        /// from itemEvent.CurrentForm and the picked rows from CFL_Event.SelectedObjects.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;

            // When SelectedObjects is null there are no rows to copy, so the handler returns
            // before touching the form or its mode.
            if (cflEvent.SelectedObjects == null)
                return;

            var form = itemEvent.CurrentForm;

            // Only add, update and OK modes are handled. In any other mode, such as find, the pick
            // is not copied and the form is not frozen.
            if (form.Mode == global::SAPbouiCOM.BoFormMode.fm_ADD_MODE ||
                 form.Mode == global::SAPbouiCOM.BoFormMode.fm_UPDATE_MODE ||
                 form.Mode == global::SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {


                try
                {
                    // The form stays frozen while data sources and matrices change. The outer
                    // finally unfreezes it even when a case returns early or throws.
                    form.Freeze(true);
                    string oid;
                    // Each case is keyed by the UID of the list that fired. A UID with no case
                    // leaves the switch at once, and only the unfreeze runs.
                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_EvalTemplate":
                            // Only the first selected row is read. Its Code goes into U_ExpTmpl at
                            // offset 0, the single header row of @DORBEFEN_OIDT.
                            oid = cflEvent.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").SetValue("U_ExpTmpl", 0, oid);
                            // Add mode is kept so the record is still inserted as new. An OK-mode
                            // form is raised to update so the change counts as pending.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        // Same pattern as the template above, writing U_SrlTmpl.
                        case "CFL_SrlTmpl":
                            oid = cflEvent.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").SetValue("U_SrlTmpl", 0, oid);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        // Same pattern again, writing U_BtchTmpl.
                        case "CFL_BtchTmpl":
                            oid = cflEvent.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").SetValue("U_BtchTmpl", 0, oid);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        case "CFL_3":
                        case "CFL_4":
                            // The document is created blank and filled by LoadFromForm before any
                            // edit, so the line changes apply to the rows the form holds.
                            // FillAllUserDataSource and LoadToForm then push the result back.
                            using (var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails)
                            {
                                (doc as UIUDOBean).LoadFromForm(form);
                                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    // Only the first pass moves the cursor, to the event's row
                                    // number less one. Later passes write to whichever line Add
                                    // leaves current.
                                    if (i == 0)
                                        doc.Groups.SetCurrentLine(itemEvent.Row - 1);
                                    doc.Groups.U_GrpCode = "";
                                    doc.Groups.U_GrpCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", i);

                                    doc.Groups.Add();
                                }
                                (doc as UDOBean).FillAllUserDataSource(form);
                                (doc as UIUDOBean).LoadToForm(form);
                            }
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            // This case returns rather than breaks. The outer finally still runs,
                            // so the form is unfrozen.
                            return;
                        case "CFL_6":
                        case "CFL_5":
                            // Same load, edit, write-back pattern as the groups case, on the
                            // Phrases lines with U_PhCode.
                            using (var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails)
                            {
                                (doc as UIUDOBean).LoadFromForm(form);
                                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    if (i == 0)
                                        doc.Phrases.SetCurrentLine(itemEvent.Row - 1);
                                    doc.Phrases.U_PhCode = "";
                                    doc.Phrases.U_PhCode = cflEvent.SelectedObjects.GetValue("U_PhCode", i);
                                    doc.Phrases.Add();
                                }
                                (doc as UDOBean).FillAllUserDataSource(form);
                                (doc as UIUDOBean).LoadToForm(form);
                            }
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        case "CFL_7":
                        case "CFL_8":
                            // Same pattern on the Texts lines with U_TxtCode.
                            using (var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails)
                            {
                                (doc as UIUDOBean).LoadFromForm(form);
                                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    if (i == 0)
                                        doc.Texts.SetCurrentLine(itemEvent.Row - 1);
                                    doc.Texts.U_TxtCode = "";
                                    doc.Texts.U_TxtCode = cflEvent.SelectedObjects.GetValue("U_TxtCode", i);
                                    doc.Texts.Add();
                                }
                                (doc as UDOBean).FillAllUserDataSource(form);
                                (doc as UIUDOBean).LoadToForm(form);
                            }

                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        case "CFL_2":
                        case "CFL_1":
                            // Same pattern on the Classifications lines with U_ClsCode.
                            using (var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails)
                            {
                                (doc as UIUDOBean).LoadFromForm(form);
                                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    if (i == 0)
                                        doc.Classifications.SetCurrentLine(itemEvent.Row - 1);
                                    doc.Classifications.U_ClsCode = "";
                                    doc.Classifications.U_ClsCode = cflEvent.SelectedObjects.GetValue("U_ClsCode", i);
                                    doc.Classifications.Add();
                                }
                                (doc as UDOBean).FillAllUserDataSource(form);
                                (doc as UIUDOBean).LoadToForm(form);
                            }
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        case "CFL_PrpCode":
                        case "CFL_PrpCodeMulti":
                            using (var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails)
                            {
                                // The single and multi lists share this code. Only the multi list
                                // appends a line after each pick.
                                var multi = cflEvent.ChooseFromListUID == "CFL_PrpCodeMulti";
                                (doc as UIUDOBean).LoadFromForm(form);
                                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    var prpCode = cflEvent.SelectedObjects.GetValue("U_PrpCode", i);
                                    if (i == 0)
                                        doc.Properties.SetCurrentLine(cflEvent.Row - 1 + i);
                                    doc.Properties.U_PrpCode = prpCode;
                                    // The description column of the same selected row becomes the
                                    // line's remarks.
                                    doc.Properties.U_Remarks = cflEvent.SelectedObjects.GetValue("U_PrpDesc", i);
                                    // For CFL_PrpCode no Add is called, so every selected row is
                                    // written through the same current line.
                                    if (multi)
                                        doc.Properties.Add();
                                }
                                (doc as UDOBean).FillAllUserDataSource(form);
                                (doc as UIUDOBean).LoadToForm(form);
                            }
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        case "CFL_WordCode":

                            using (var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails)
                            {
                                (doc as UIUDOBean).LoadFromForm(form);
                                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    // Only the word code is copied from each selected row.
                                    var wrdCode = cflEvent.SelectedObjects.GetValue("U_WordCode", i);
                                    if (i == 0)
                                        doc.Properties.SetCurrentLine(cflEvent.Row - 1 + i);
                                    // This sets U_WordCode on the properties line at cflEvent.Row
                                    // less one. No Add follows, so further rows are written
                                    // through that same line.
                                    doc.Properties.U_WordCode = wrdCode;
                                }
                                (doc as UDOBean).FillAllUserDataSource(form);
                                (doc as UIUDOBean).LoadToForm(form);
                            }
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;

                        case "CFL_ItemCode":
                            // The inner finally sets the mode even if loading or the query throws.
                            // The outer finally then unfreezes the form.
                            try
                            {
                                using (var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails)
                                {
                                    (doc as UIUDOBean).LoadFromForm(form);
                                    // Only the first selected row's item code is used.
                                    // GetByItemCode is called with it after LoadFromForm, and the
                                    // same code is stored as the revisions' parent item.
                                    var itemCode = cflEvent.SelectedObjects.GetValue("U_ItemCode", 0);
                                    doc.GetByItemCode(itemCode);
                                    doc.Revisions.U_ParentItemCode = itemCode;
                                    // EvalSystem is read from OITM for the document's U_ItemCode.
                                    // The iscDefCol column of idtRevMtx can be edited only when
                                    // that value is S; any other value, including an empty one,
                                    // locks it.
                                    if (SqlQueryManager.GetValue("", "OITM", "EvalSystem", "ItemCode", doc.U_ItemCode) == "S")
                                    {
                                        form.Items.Item("idtRevMtx").Specific.Columns.Item("iscDefCol").Editable = true;
                                    }
                                    else
                                    {
                                        form.Items.Item("idtRevMtx").Specific.Columns.Item("iscDefCol").Editable = false;
                                    }
                                    (doc as UDOBean).FillAllUserDataSource(form);
                                    (doc as UIUDOBean).LoadToForm(form);
                                }
                            }
                            finally
                            {
                                // Unlike the other cases, add mode is not kept: the form is always
                                // set to OK mode after this pick.
                                form.Mode = BoFormMode.fm_OK_MODE;
                            }
                            break;
                        case "DORBEFEN_DefCountryCode":
                            using (var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails)
                            {
                                // Only the first selected row's Code is used.
                                var countryCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                                // The origin is written to the header data source before
                                // LoadFromForm, and the document then copies the form state and
                                // writes it back.
                                form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").SetValue("U_DftOrigin", 0, countryCode);
                                (doc as UIUDOBean).LoadFromForm(form);
                                (doc as UDOBean).FillAllUserDataSource(form);
                                (doc as UIUDOBean).LoadToForm(form);
                            }
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        case "DORBEFEN_CountryCode":
                        case "DORBEFEN_CountryName":


                            using (var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails)
                            {
                                (doc as UIUDOBean).LoadFromForm(form);
                                // Here the cursor is set once before the loop, at the event's row
                                // less one. Each picked country is written and followed by Add.
                                doc.Origins.SetCurrentLine(itemEvent.Row - 1);

                                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                                {
                                    doc.Origins.U_CountryCode = cflEvent.SelectedObjects.GetValue("Code", i);
                                    // Each pass writes the same fixed text into the OgnCtrNmDs
                                    // user data source.
                                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("OgnCtrNmDs").Value = "aa";
                                    doc.Origins.Add();
                                }
                                (doc as UDOBean).FillAllUserDataSource(form);
                                (doc as UIUDOBean).LoadToForm(form);
                            }

                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;


                        case "CFL_EmployeCod":
                        case "CFL_EmployeCodII":
                            var items = form.Items;

                            var SelectedObject = cflEvent.SelectedObjects;
                            var rows = SelectedObject.Rows;
                            // This document is not in a using block. It is disposed in the finally
                            // below together with the COM objects.
                            var itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IDT) as IItemDetails;
                            (itemDetails as UIUDOBean).LoadFromForm(form, new string[] { "header", "idtRevMtx" });
                            var dt = form.DataSources;
                            var dbSources = dt.DBDataSources;
                            // @DORBEFEN_IDT1 holds the revision rows. Planner ids are written into
                            // it by row offset.
                            var ds = dbSources.Item("@DORBEFEN_IDT1");
                            var matrixItem = items.Item("idtRevMtx");
                            var matrix = (matrixItem.Specific as Matrix);
                            // The pldevcbx combo holds the revision code whose planner is being
                            // set.
                            var comboItem = items.Item("pldevcbx");
                            var suobItem = (comboItem.Specific as ComboBox);

                            try
                            {
                                // i1 counts every revision, matched or not, so it gives the
                                // revision's position as the data-source offset. For example, with
                                // revisions A, B and C and the combo showing B, only offset 1 is
                                // written.
                                int i1 = 0;
                                foreach (var rev in itemDetails.Revisions)
                                {
                                    if (rev.U_Code == suobItem.Value)
                                    {
                                        // CFL_EmployeCod sets the first planner and
                                        // CFL_EmployeCodII the second. Both use only the first
                                        // selected employee.
                                        if (cflEvent.ChooseFromListUID == "CFL_EmployeCod")
                                        {
                                            ds.SetValue("U_PlanerI", i1, SelectedObject.GetValue("empID", 0).ToString());
                                            // The display name is first name, a space, then last
                                            // name, stored in a single user data source. If
                                            // several revisions match, the last write wins there.
                                            dt.UserDataSources.Item("PlanIUds").Value = Convert.ToString(SelectedObject.GetValue("firstName", 0) + " " + SelectedObject.GetValue("lastName", 0));
                                        }
                                        else
                                        {
                                            ds.SetValue("U_PlanerII", i1, SelectedObject.GetValue("empID", 0).ToString());
                                            dt.UserDataSources.Item("PlanIIUds").Value = Convert.ToString(SelectedObject.GetValue("firstName", 0) + " " + SelectedObject.GetValue("lastName", 0));
                                        }
                                    }
                                    i1++;
                                }

                                // The matrix is redrawn from the data source because the values
                                // were written to @DORBEFEN_IDT1 directly and not through the
                                // document.
                                matrix.LoadFromDataSourceEx(true);
                                // As in the other cases, add mode is left as it is.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                // Returning here still runs the finally below, which releases the
                                // COM objects, and then the outer finally unfreezes the form.
                                return;
                            }
                            finally
                            {
                                // The COM wrappers are released in the finally so they are
                                // released whether the writes succeed or throw.
                                Memory.ReleaseComObject(suobItem);
                                Memory.ReleaseComObject(comboItem);
                                Memory.ReleaseComObject(matrix);
                                Memory.ReleaseComObject(matrixItem);
                                Memory.ReleaseComObject(ds);
                                Memory.ReleaseComObject(dbSources);
                                Memory.ReleaseComObject(dt);
                                Memory.ReleaseComObject(rows);
                                Memory.ReleaseComObject(SelectedObject);
                                Memory.ReleaseComObject(items);
                                // The null check covers a factory result that is not an
                                // IItemDetails, since the as cast then gives null.
                                if (itemDetails != null)
                                    itemDetails.Dispose();
                            }

                    }
                }
                finally
                {
                    // Undoes the freeze from the start of the try for every path through the
                    // switch.
                    form.Freeze(false);
                }
            }
        }

    }
}
