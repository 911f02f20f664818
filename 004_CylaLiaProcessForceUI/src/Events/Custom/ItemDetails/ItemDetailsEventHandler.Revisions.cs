/*
 * Keeps the Item Details form's revision rows in step with the controls that edit one selected
 * revision, and reacts to clicks on the revision matrix's flag columns. Most methods get an
 * IItemDetails document from the factory and fill it from the form. They then either write control
 * values into the @DORBEFEN_IDT1 data source at the matching row and reload the idtRevMtx matrix,
 * or change a flag on the clicked revision and load the document back to the form. COM objects
 * taken from the form are released in finally blocks. The form is frozen while rows are rewritten,
 * so partial updates are not drawn.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.SystemForms;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Base;
using SAPbouiCOM;
using System;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    internal partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Copies the planning controls into every revision row whose U_Code equals the value
        /// selected in pldevcbx. Check boxes become "Y" or "N". The other fields come from edit
        /// texts or from user data sources. If two revisions share the code, both rows get the same
        /// values. If none match, nothing is written, but the matrix is still reloaded.
        /// </summary>
        private void SynchronizePanningDataTab(Form form)
        {
            // When the factory result is not an IItemDetails, the method returns here before any
            // form object has been fetched, so there is nothing to release.
            dynamic iidt =
                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            if (iidt == null) return;

            (iidt as UIUDOBean).LoadFromForm(form, true);
            
            
            // Each wrapper fetched from here on is listed in the release call in the finally
            // block. A control added here must be added there as well.
            Items items = form.Items;
            DataSource dataSource = form.DataSources;
            DBDataSources dbSources = dataSource.DBDataSources;
            DBDataSource dbSource = dbSources.Item("@DORBEFEN_IDT1");
            Item pldevcbx = items.Item("pldevcbx");
            ComboBox pldevcb = pldevcbx.Specific;
            Item idtRevMtx = items.Item("idtRevMtx");
            Matrix idtRevMtxMtx = idtRevMtx.Specific;
            Item pldFpDChx = items.Item("pldFpDChx");
            CheckBox pldFpDCh = pldFpDChx.Specific;
            Item pldUiPChx = items.Item("pldUiPChx");
            CheckBox pldUiP = pldUiPChx.Specific;
            Item pldOrMTxt = items.Item("pldOrMTxt");
            Item pldMiQTxt = items.Item("pldMiQTxt");
            Item pldMaQTxt = items.Item("pldMaQTxt");
            EditText pldOrM = pldOrMTxt.Specific;
            EditText pldMiQ = pldMiQTxt.Specific;
            EditText pldMaQ = pldMaQTxt.Specific;

            try
            {
                // Freezing stops the form from repainting after each SetValue call. The finally
                // block unfreezes it even if a write throws.
                form.Freeze(true);
                int i = 0;

                // i counts every revision, matched or not, so it stays the row index into
                // @DORBEFEN_IDT1. This relies on Revisions listing rows in the same order as the data
                // source.
                foreach (var bean in iidt.Revisions)
                {
                    // This is ordinary string equality, so the comparison is case-sensitive and
                    // must match the combo value exactly.
                    if (bean.U_Code == pldevcb.Value)
                    {
                        // The check box's Checked state is mapped to the "Y"/"N" strings that the
                        // data source column holds.
                        dbSource.SetValue("U_ForcePrimaryDemand", i, pldFpDCh.Checked ? "Y" : "N");
                        dbSource.SetValue("U_UseItmPerPurchUnit", i, pldUiP.Checked ? "Y" : "N");
                        dbSource.SetValue("U_PlanningMethod", i,
                            form.DataSources.UserDataSources.Item("PlnMetUds").Value);
                        dbSource.SetValue("U_ILeadTimeScope", i, form.DataSources.UserDataSources.Item("IltScpUds").Value);
                        dbSource.SetValue("U_ProcurementMethod", i,
                            form.DataSources.UserDataSources.Item("PrcMetUds").Value);
                        dbSource.SetValue("U_OrderInterval", i,
                            form.DataSources.UserDataSources.Item("ordIntUds").Value);
                        dbSource.SetValue("U_OrderMultiple", i, pldOrM.Value);
                        dbSource.SetValue("U_LeadTime", i,
                            form.DataSources.UserDataSources.Item("LedTimUds").Value);
                        dbSource.SetValue("U_ToleranceDays", i,
                            form.DataSources.UserDataSources.Item("TolDayUds").Value);
                        dbSource.SetValue("U_ILeadTime", i,
                            form.DataSources.UserDataSources.Item("ILeadTUds").Value);
                        dbSource.SetValue("U_MinOrderQty", i, pldMiQ.Value);
                        dbSource.SetValue("U_MaxOrderQty", i, pldMaQ.Value);
                        dbSource.SetValue("U_InternalLeadTimeTransfer", i,
                            form.DataSources.UserDataSources.Item("ILedTTUds").Value);
                    }

                    i++;
                }

                // Without this reload the matrix keeps showing its old cell values, even though
                // the data source rows have changed.
                idtRevMtxMtx.LoadFromDataSourceEx(true);
            }
            finally
            {
                form.Freeze(false);
                // The specific control objects are listed before the Item wrappers they came from,
                // and the collections come last.
                Memory.ReleaseComObject(
                    pldOrM, pldOrMTxt, pldMiQ, pldMiQTxt, pldMaQ, pldMaQTxt,
                    pldUiP, pldUiPChx,
                    pldFpDCh, pldFpDChx,
                    idtRevMtxMtx, idtRevMtx,
                    pldevcb, pldevcbx,
                    dbSource, dbSources, dataSource, items);
            }
        }

        /// <summary>
        /// The body is empty, so this override runs no code for key-down-after events.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        /// <summary>
        /// Writes the managed-by-warehouse flag to the revision selected in inrevcbx. It then
        /// switches between editing stock limits in the header fields and editing them per
        /// warehouse in the invWhsMtx grid. Only the "header" and "idtRevMtx" parts are loaded from
        /// the form. Unlike the planning sync, this method does not freeze the form.
        /// </summary>
        public void UpdateInventoryTextBoxesAndMatrix(Form frm)
        {
            dynamic iidt =UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            if (iidt == null) return;

            (iidt as UIUDOBean).LoadFromForm(frm, "header", "idtRevMtx");
            Items items = frm.Items;
            Item idtItaCTbxItem = items.Item("idtItCTbx");
            Item MibwCbxItem = items.Item("MibwCbx");
            CheckBox MibwCbx = MibwCbxItem.Specific;
            Item invMaxTxtItem = items.Item("invMaxTxt");
            Item invMinTxtItem = items.Item("invMinTxt");
            Item invreqPurItem = items.Item("invreqPur");

            Item oInvWhsMtxItem = items.Item("invWhsMtx");
            Grid oInvWhsMtx = oInvWhsMtxItem.Specific;
            GridColumn oInvWhsMtx_min = oInvWhsMtx.Columns.Item("U_MinStock");
            GridColumn oInvWhsMtx_req = oInvWhsMtx.Columns.Item("U_ReqStock");
            GridColumn oInvWhsMtx_max = oInvWhsMtx.Columns.Item("U_MaxStock");

            DataSource dataSource = frm.DataSources;
            DBDataSources dbSources = dataSource.DBDataSources;
            DBDataSource dbSource = dbSources.Item("@DORBEFEN_IDT1");
            Item idtRevMtx = items.Item("idtRevMtx");
            Matrix idtRevMtxMtx = idtRevMtx.Specific;
            Item inrevcbxItem = items.Item("inrevcbx");
            ComboBox inrevcbx = inrevcbxItem.Specific;

            try
            {
                int i = 0;
                // The index counts every revision, matched or not, so that it stays the row number
                // in @DORBEFEN_IDT1, as in SynchronizePanningDataTab.
                foreach (var bean in iidt.Revisions)
                {
                    if (bean.U_Code == inrevcbx.Value)
                    {
                        dbSource.SetValue("U_ManagInvByWhs", i, MibwCbx.Checked ? "Y" : "N");
                    }

                    i++;
                }

                idtRevMtxMtx.LoadFromDataSourceEx(true);

                // When the box is checked, the three header fields are disabled and the grid's
                // U_MinStock, U_ReqStock and U_MaxStock columns are shown and made editable. When
                // it is unchecked, the header fields are enabled again and the columns are hidden,
                // but their Editable setting is left as it was.
                if (MibwCbx.Checked)
                {
                    // The click moves focus to idtItCTbx first, because the UI API refuses to
                    // disable an item that has focus.
                    idtItaCTbxItem.Click();
                    invMaxTxtItem.Enabled = false;
                    invMinTxtItem.Enabled = false;
                    invreqPurItem.Enabled = false;
                    // The auto-managed editable state is set to match Enabled for the mode mask
                    // passed as 1. Otherwise a later form-mode change could undo the Enabled value
                    // set above.
                    invMaxTxtItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1, BoModeVisualBehavior.mvb_False);
                    invMinTxtItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1, BoModeVisualBehavior.mvb_False);
                    invreqPurItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1, BoModeVisualBehavior.mvb_False);
                    oInvWhsMtx_req.Visible = true;
                    oInvWhsMtx_min.Visible = true;
                    oInvWhsMtx_max.Visible = true;
                    oInvWhsMtx_req.Editable = true;
                    oInvWhsMtx_min.Editable = true;
                    oInvWhsMtx_max.Editable = true;
                }
                else
                {
                    idtItaCTbxItem.Click();
                    invMaxTxtItem.Enabled = true;
                    invMinTxtItem.Enabled = true;
                    invreqPurItem.Enabled = true;
                    invMaxTxtItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1, BoModeVisualBehavior.mvb_True);
                    invMinTxtItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1, BoModeVisualBehavior.mvb_True);
                    invreqPurItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1, BoModeVisualBehavior.mvb_True);
                    oInvWhsMtx_req.Visible = false;
                    oInvWhsMtx_min.Visible = false;
                    oInvWhsMtx_max.Visible = false;
                }
            }
            finally
            {
                Memory.ReleaseComObject(
                oInvWhsMtx_min, oInvWhsMtx_max, oInvWhsMtx_req, oInvWhsMtxItem, oInvWhsMtx,
                    inrevcbx, inrevcbxItem, idtRevMtxMtx, idtRevMtx, dbSource,
                    dbSources,
                    dataSource,
                    idtItaCTbxItem,
                    MibwCbx, MibwCbxItem, invMaxTxtItem, invMinTxtItem,
                    invreqPurItem,
                    items);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.Row > 0 && itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "revDefCol")
            {
                Form oForm = itemEvent.CurrentForm;
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    try
                    {
                        oForm.Freeze(true);
                        dynamic iidt =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                        // A return here still runs the finally block, so the form is always
                        // unfrozen.
                        if (iidt == null) return;
                        (iidt as UIUDOBean).LoadFromForm(oForm, true);
                        iidt.Revisions.SetCurrentLine(itemEvent.Row - 1);
                        // Setting the flag to No and then back to Yes reassigns it even though it
                        // already reads Yes, so any work the property setter does on assignment
                        // runs again for the clicked line. When the flag reads No, nothing is
                        // changed before LoadToForm rewrites the form.
                        if (iidt.Revisions.U_Default == YesNoType.ytYes)
                        {
                            iidt.Revisions.U_Default = YesNoType.ytNo;
                            iidt.Revisions.U_Default = YesNoType.ytYes;
                        }

                        (iidt as UIUDOBean).LoadToForm(oForm);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            
            if (itemEvent.Row > 0 && itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "iscDefCol")
            {
                Form oForm = itemEvent.CurrentForm;
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    try
                    {
                        oForm.Freeze(true);
                        dynamic iidt =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                        if (iidt == null) return;
                        (iidt as UIUDOBean).LoadFromForm(oForm, true);

                        // The costing-default flag is only reassigned when the item's OITM
                        // EvalSystem value is "S". For any other value the document is not loaded
                        // back, and the click changes nothing on the form.
                        if (QueryManager.ExecuteSimpleQuery<string>("", "OITM", "EvalSystem", "ItemCode", iidt.U_ItemCode) == "S")
                        {
                            iidt.Revisions.SetCurrentLine(itemEvent.Row - 1);
                            // Uses the same No-then-Yes reassignment as the revision default, here
                            // applied to U_IsCostingDefault.
                            if (iidt.Revisions.U_IsCostingDefault == YesNoType.ytYes)
                            {
                                iidt.Revisions.U_IsCostingDefault = YesNoType.ytNo;
                                iidt.Revisions.U_IsCostingDefault = YesNoType.ytYes;
                            }

                            (iidt as UIUDOBean).LoadToForm(oForm);
                        }
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            
            if (itemEvent.Row > 0 && itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "revMrpCol")
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    // In this block the freeze happens before the view-mode check, so a click in
                    // view mode still freezes and unfreezes the form.
                    oForm.Freeze(true);
                    if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        dynamic iidt =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                        if (iidt == null) return;
                        (iidt as UIUDOBean).LoadFromForm(oForm, true);
                        iidt.Revisions.SetCurrentLine(itemEvent.Row - 1);
                        // Uses the same No-then-Yes reassignment, here applied to U_IsMrpDefault.
                        if (iidt.Revisions.U_IsMrpDefault == YesNoType.ytYes)
                        {
                            iidt.Revisions.U_IsMrpDefault = YesNoType.ytNo;
                            iidt.Revisions.U_IsMrpDefault = YesNoType.ytYes;
                        }

                        (iidt as UIUDOBean).LoadToForm(oForm);
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                    // Only this block releases oForm. Any code added after it in this method must
                    // fetch the form again rather than reuse this reference.
                    Memory.ReleaseComObject(oForm);
                }
            }
        }

        /// <summary>
        /// Returns whether the idtRevMtx cell at rowNo in the fixed column index 9 is editable, as
        /// reported by the matrix's CommonSetting. The row number is passed through unchanged.
        /// </summary>
        private bool IsCellEnabled(Form form, int rowNo)
        {
            Items items = form.Items;
            Item oItem = items.Item("idtRevMtx");
            Matrix iidt = oItem.Specific;
            CommonSetting commonSetting = iidt.CommonSetting;
            try
            {
                // The value is computed before the finally block releases the wrappers, so the
                // returned bool does not depend on the released objects.
                return commonSetting.GetCellEditable(rowNo,9);
            }
            finally
            {
                Memory.ReleaseComObject(commonSetting,iidt,oItem,items);
            }
        }

        /// <summary>
        /// Returns exactly what BillOfMaterialExists reports for itemCode; the other three
        /// arguments are always passed as the same fixed values.
        /// </summary>
        private bool IsItemBillOfMaterials(string itemCode)
        {
            return ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemCode, null, true);
        }
    }
}
