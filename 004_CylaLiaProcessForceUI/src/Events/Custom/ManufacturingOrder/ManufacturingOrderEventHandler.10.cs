/*
 * Handles item events on the manufacturing order form (form type DORBEFEN_ManufacOrd). Before a
 * picker opens, it remembers the sales order row. After a button or link press, it opens related
 * forms or refreshes the form. Several branches build a manufacturing order document from the
 * form's data with UdoFactoryClass and LoadFromForm, then hand it to a child form through
 * FormDataHolder, keyed by the child form's unique ID. After a press of item "1", the form is
 * reset by the status in its header data source and the relation flag is refreshed from a query;
 * in add mode, a default series and number are filled in.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Events;
using CylaLia.ProcessForce.API.Events.Infrastructure.Interfaces;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.HelperEvents;
using SAPbobsCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using System.Data;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Handlers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderEventHandler:ApplicationItemEvent
    {
        /// <summary>
        /// Stores the clicked row in SalesOrderCFLRowNo only when the picker belongs to the
        /// docNoCol column of the SalesOrd item on this form type; any other picker leaves the
        /// stored row unchanged.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;

            if (frm.TypeEx == "DORBEFEN_ManufacOrd" && itemEvent.ItemUID == "SalesOrd" && itemEvent.ColUID == "docNoCol")
            {
                SalesOrderCFLRowNo = itemEvent.Row;
            }
        }

        /// <summary>
        /// Only a form in OK mode is switched to update mode, so the form counts as changed; forms
        /// in add or find mode keep their mode.
        /// </summary>
        private void SetUpdateForm(SAPbouiCOM.Form frm)
        {
            if (frm.Mode == BoFormMode.fm_OK_MODE)
                frm.Mode = BoFormMode.fm_UPDATE_MODE;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            // The revision link reads the item code from the header, turns it into an item detail
            // code and opens that master data record.
            if (itemEvent.ItemUID.Equals("lnkRev"))
            {
                // Only the header section is loaded, because only U_ItemCode is read from this
                // document.
                IManufacturingOrder MOR = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otMOR) as IManufacturingOrder;
                (MOR as UIUDOBean).LoadFromForm(frm, new string[] { "header" });
                string ItemCode = MOR.U_ItemCode;
                string ItemDetailCode = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, ItemCode);
                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", ItemDetailCode, ObjectTypes.Item, false);
            }

            else if (itemEvent.ItemUID.Equals("advRelBtn"))
            {
                // The whole form is loaded to check DocEntry; zero means the order has not been
                // saved yet, so relations cannot be shown.
                IManufacturingOrder mor = UdoFactoryClass.CreateDocument("", ObjectTypes.otMOR);
                (mor as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                if (mor.DocEntry != 0)
                {
                    // A second, header-only document is built and passed to the relations form as
                    // parentMor.
                    IManufacturingOrder tempMor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otMOR) as IManufacturingOrder;
                    (tempMor as UIUDOBean).LoadFromForm(frm, new string[] { "header" });

                    SAPbouiCOM.Form morRelForm = FormDispatcher.Dispatch("DORBEFEN_OMAR")
                        .LoadForm();
                    // The parent form's unique ID and the header document are stored under the
                    // relations form's unique ID before LoadRelations runs on that form.
                    FormDataHolder.SetResource(morRelForm.UniqueID, "formUidMOR", itemEvent.CurrentForm.UniqueID);
                    FormDataHolder.SetResource(morRelForm.UniqueID, "parentMor", tempMor);

                    CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations.ManufacturingOrderRelationsForm.LoadRelations(morRelForm);

                    SAPbouiCOM.Item currentMORNumberLabelItem = morRelForm.Items.Item("curntLbl");
                    SAPbouiCOM.StaticText relCurntLbl = currentMORNumberLabelItem.Specific;
                    // The caption is the translated text, a space, then DocNum, for example the
                    // translated label followed by " 125".
                    relCurntLbl.Caption = Translation.GetTranslatedMessage("DORBEFEN_CurrentManufacturingOrderNumber") + " " + tempMor.DocNum;
                }
                else
                {
                    // For an unsaved order, the handler shows a warning and returns at once, so
                    // none of the later checks in this method run for this press.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_FirstCreateMORThanRelations"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                    return;
                }

            }
            else if (itemEvent.ItemUID.Equals("lnkBOM"))
            {
                IManufacturingOrder MOR = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otMOR) as IManufacturingOrder;
                (MOR as UIUDOBean).LoadFromForm(frm, new string[] { "header" });
                string ItemCode = MOR.U_ItemCode;
                string Revision = MOR.U_Revision;
                CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(ItemCode, Revision, false);
                this.SetBubbleEvent(false);
            }
            // These checks are separate if statements, not else-if branches, so they are tested on
            // every press, including after the link branches above.
            if (itemEvent.ItemUID == "Operation" && itemEvent.ColUID == "noCol")
            {
                OperationMatrixSelectionChanging(frm, isDatasource: true);
            }
            if(itemEvent.ItemUID == "yieFBtn")
            {
                // The formula form's unique ID is kept in the ChildForm user data source of this
                // form, and the full order document is stored as the UDO resource of the new form.
                SAPbouiCOM.Form form = FormDispatcher.Dispatch("DORBEFEN_ACTYFrm").LoadForm();
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm").Value = form.UniqueID;
                IManufacturingOrder document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otMOR) as IManufacturingOrder;
                (document as UIUDOBean).LoadFromForm(frm);
                FormDataHolder.SetResource(form.UniqueID, "UDO", document);

                // The four formulas from the order are copied into the child's user data sources,
                // and FatherUID records this form so the child can refer back to it.
                UserDataSources uDataSources = form.DataSources.UserDataSources;
                uDataSources.Item("Formula").Value = document.U_YieldFormula;
                uDataSources.Item("IFormula").Value = document.U_ItemFormula;
                uDataSources.Item("SFormula").Value = document.U_ScrapFormula;
                uDataSources.Item("Cformula").Value = document.U_CoproductFormula;

                uDataSources.Item("FatherUID").Value = FormUID;
            }

            // The cycle capacity cell of the clicked row is made editable only when its
            // U_HasCycles value counts as checked, for example editable for a checked row and
            // locked for an unchecked one.
            if (itemEvent.ItemUID.Equals("OprRscGrd") && itemEvent.ColUID.Equals("U_HasCycles"))
            {
                int row = itemEvent.Row;
                Grid grid = (frm.Items.Item(itemEvent.ItemUID).Specific as Grid);
                SAPbouiCOM.DataTable dt = grid.DataTable;
                SAPbouiCOM.DataColumn cycles = dt.Columns.Item("U_HasCycles");
                SAPbouiCOM.DataColumn cyclesCap = dt.Columns.Item("U_CycleCap");
                // The grid row passed to SetCellEditable is row + 1, so a press on data table row
                // 0 changes grid row 1.
                grid.CommonSetting.SetCellEditable(row + 1, GetCycleCapacityColumnNumber(grid), CyclesChecked(cycles.Cells.Item(row)));
            }
            if (itemEvent.ItemUID == "1")
            {
                // In OK mode, the form's editable state is reset from the header status and the
                // operation matrix selection is refreshed from the form rather than the data
                // source.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(frm, GetStatus(frm), true);
                    IManufacturingOrder manufacturingOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.otMOR);
                    (manufacturingOrder as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    OperationMatrixSelectionChanging(frm, isDatasource: false);

                    // Queries extended relations for this single DocEntry. morRelDS becomes "Y"
                    // when any row comes back and "N" otherwise, and the recordset is disposed
                    // when the using block ends.
                    using (CTRecordset recordset = API.Queries.Query.SchedulingQueries.GetAllExtendedRelationsBetweenListOfMors("", new List<String>() { manufacturingOrder.DocEntry.ToString() }))
                    {

                        if (recordset.RecordCount > 0)
                            frm.DataSources.UserDataSources.Item("morRelDS").Value = "Y";
                        else
                            frm.DataSources.UserDataSources.Item("morRelDS").Value = "N";
                    }



                }
                else if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    SAPbouiCOM.Item item = frm.Items.Item("Series");
                    SAPbouiCOM.EditText edtText = frm.Items.Item("5").Specific as SAPbouiCOM.EditText;
                    // The default series is applied only when edit text "5" is empty and the
                    // Series combo has no selected value, so a value the user chose is kept.
                    if (edtText != null && string.IsNullOrEmpty(edtText.Value))
                    {
                        SAPbouiCOM.ComboBox combo = item.Specific as SAPbouiCOM.ComboBox;
                        if (combo != null)
                        {
                            if (combo.Selected == null || string.IsNullOrEmpty(combo.Selected.Value))
                            {
                                SAPbouiCOM.DBDataSource MORMain = frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                                // The combo's series list is loaded for add mode, then
                                // GetDefaultSeriesForDocument returns the default series and fills
                                // Number through ref; both are written to row 0 of the header data
                                // source.
                                combo.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
                                int Number = 0;
                                int Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_ManufacOrd", ref Number);
                                MORMain.SetValue("Series", 0, Series.ToString());
                                MORMain.SetValue("DocNum", 0, Number.ToString());

                            }
                        }
                    }
                }

                // The form is unfrozen after every press of item "1", whatever its mode.
                frm.Freeze(false);
            }
        }
        
        /// <summary>
        /// Maps the trimmed U_Status from row 0 of the header data source to the status enum. Any
        /// unlisted or empty value falls back to RL, so " FI" gives FI while "" gives RL.
        /// </summary>
        private CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus GetStatus(SAPbouiCOM.Form frm)
        {

            CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus status;

            SAPbouiCOM.DBDataSource dt = frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            string strStatus = dt.GetValue("U_Status", 0).Trim();
            switch (strStatus)
            {
                case "NS":
                    status = CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.NS;
                    break;
                case "SC":
                    status = CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.SC;
                    break;
                case "RL":
                    status = CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.RL;
                    break;
                case "ST":
                    status = CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.ST;
                    break;
                case "FI":
                    status = CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.FI;
                    break;
                case "CL":
                    status = CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.CL;
                    break;
                default:
                    status = CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.RL;
                    break;
            }
            return status;
        }

    }
}
