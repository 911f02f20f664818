/*
 * Handles two kinds of input on the bill of materials form: choosing distribution rules (OCR
 * codes) for the header or a matrix row, and writing values picked in data selectors back onto the
 * form. OpenSelectDistributionRuleForm first tries to save codes the user already typed, and opens
 * the distribution rule selector, seeded with the current five codes, only when nothing was typed
 * or saving did not succeed. OnDataSelectionAfter reads the form into a bill of materials object,
 * changes one row, and writes it back while the form is frozen. Matrix rows are one-based and are
 * reduced by one before SetCurrentLine.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Database;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Menu;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.Core.UI.Tools.UdoBrowser;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
    using CylaLia.ProcessForce.UI.Finders;
    using PostSharp.Patterns.Diagnostics;
#pragma warning restore

    /// <summary>
    /// The attribute names the same form type string that OnDataSelectionAfter checks as
    /// MasterFormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_OBOMCode")]
    internal class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// cflUID chooses which part of the bill the codes come from, row is the one-based matrix
        /// row, and ParentForm is the UID of the bill form that is read back into a bill of
        /// materials object.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            var formUI = this.application.Forms.Item(ParentForm);
            string ocrString = "";

            // Item "190" is treated as the header field. Every other item UID is read as a matrix
            // cell.
            if (itemEvent.ItemUID.Equals("190"))
            {
                ocrString = UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromHeader(itemEvent);
            }
            else
            {
                ocrString = UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            }

            // Stays false when no codes were typed, or when the item UID is none of "190",
            // "Items", "CoProducts" or "Scraps". Either case falls through to opening the selector
            // form.
            bool ocrsSaved = false;
            if (!string.IsNullOrEmpty(ocrString))
            {
                if (itemEvent.ItemUID.Equals("190"))
                {
                    ocrsSaved = UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnHeader(ObjectTypes.otBillOfMaterials, itemEvent.Row, formUI, ocrString);
                }
                else if (itemEvent.ItemUID.Equals("Items"))
                {
                    ocrsSaved = UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.otBillOfMaterials, "Items", itemEvent.Row, formUI, ocrString);
                }
                else if (itemEvent.ItemUID.Equals("CoProducts"))
                {
                    ocrsSaved = UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.otBillOfMaterials, "CoProducts", itemEvent.Row, formUI, ocrString);
                }
                else if (itemEvent.ItemUID.Equals("Scraps"))
                {
                    ocrsSaved = UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.otBillOfMaterials, "Scraps", itemEvent.Row, formUI, ocrString);
                }
            }

            // The selector form opens either because nothing was typed or because the setter
            // returned false for the typed codes.
            if (string.IsNullOrEmpty(ocrString) || !ocrsSaved)
            {
                var hlp = FormDispatcher.Dispatch("DORBEFEN_SDRF");
                hlp.LoadForm();

                // Takes the form that is active after LoadForm, which is expected to be the
                // selector that was just loaded. BaseFormDS, BaseRowDS and BaseObjDS are written
                // into that form.
                var helperForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The freeze is released in the finally block, so an exception while filling
                    // the form does not leave it frozen.
                    helperForm.Freeze(true);
                    helperForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = form.UniqueID;
                    // Stored as text because user data sources take string values. For example,
                    // row 3 is stored as "3".
                    helperForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                    var oMmc = new List<string>();
                    // A fresh bill of materials object is filled from the parent form so that the
                    // codes shown in the selector come from the form's current, possibly unsaved,
                    // values.
                    IBillOfMaterial oBomForm = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterials);
                    (oBomForm as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                    // Each case records which object level the selector edits and collects the
                    // five OCR code slots in order 1 to 5. If cflUID matches no case, an empty
                    // array is passed on.
                    switch (cflUID)
                    {
                        case "CFLOcrCodeH":
                            helperForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.BillOfMaterials.ToString();
                            oMmc.Add(oBomForm.U_OcrCode);
                            oMmc.Add(oBomForm.U_OcrCode2);
                            oMmc.Add(oBomForm.U_OcrCode3);
                            oMmc.Add(oBomForm.U_OcrCode4);
                            oMmc.Add(oBomForm.U_OcrCode5);
                            break;
                        case "CFLOcrCodeI":
                            helperForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.BillOfMaterialsItems.ToString();
                            oBomForm.Items.SetCurrentLine(row - 1);
                            oMmc.Add(oBomForm.Items.U_OcrCode);
                            oMmc.Add(oBomForm.Items.U_OcrCode2);
                            oMmc.Add(oBomForm.Items.U_OcrCode3);
                            oMmc.Add(oBomForm.Items.U_OcrCode4);
                            oMmc.Add(oBomForm.Items.U_OcrCode5);
                            break;
                        case "CFLOcrCodeC":
                            helperForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.BillOfMaterialsCoProducts.ToString();
                            oBomForm.CoProducts.SetCurrentLine(row - 1);
                            oMmc.Add(oBomForm.CoProducts.U_OcrCode);
                            oMmc.Add(oBomForm.CoProducts.U_OcrCode2);
                            oMmc.Add(oBomForm.CoProducts.U_OcrCode3);
                            oMmc.Add(oBomForm.CoProducts.U_OcrCode4);
                            oMmc.Add(oBomForm.CoProducts.U_OcrCode5);
                            break;
                        case "CFLOcrCodeS":
                            helperForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.BillOfMaterialsScraps.ToString();
                            oBomForm.Scraps.SetCurrentLine(row - 1);
                            oMmc.Add(oBomForm.Scraps.U_OcrCode);
                            oMmc.Add(oBomForm.Scraps.U_OcrCode2);
                            oMmc.Add(oBomForm.Scraps.U_OcrCode3);
                            oMmc.Add(oBomForm.Scraps.U_OcrCode4);
                            oMmc.Add(oBomForm.Scraps.U_OcrCode5);
                            break;
                    }

                    // Passes the five current codes, possibly empty, to the selector so that it
                    // can show them.
                    UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.LoadDistributionRules(helperForm, oMmc.ToArray());
                }
                finally
                {
                    helperForm.Freeze(false);
                    // Runs even when filling the selector fails, so the event is marked as not to
                    // bubble whenever the selector was opened.
                    this.SetBubbleEvent(false, "");
                }
            }
        }

        [LogIt]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Ignores selections made for other form types and selections that returned no values.
            if (evargs.MasterFormTypeEx == "DORBEFEN_OBOMCode" && evargs.Values != null && evargs.Values.Count > 0)
            {
                SAPbouiCOM.Form bomForm;
                try
                {
                    // If the form can no longer be found, for example because it was closed, the
                    // selection is dropped without a message.
                    bomForm = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return;
                }

                try
                {
                    // Selecting the form before freezing it brings it to the front, so the updated
                    // cells appear on the form the user returns to.
                    bomForm.Select();
                    bomForm.Freeze(true);
                    IBillOfMaterial factoryObj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterials);
                    var type = evargs.Type;
                    // Each revision branch handles the first selected value only. Its U_Code
                    // becomes U_Revision on the row and its U_Description becomes RevisionName.
                    if (type == "CFL_ItmRev")
                    {
                        var first = evargs.Values.First();
                        var revision = first.Value["U_Code"].ToString();
                        // Only the item revision branch checks for an empty code. It shows a
                        // warning and leaves the row unchanged, though the finally block still
                        // runs.
                        if (string.IsNullOrEmpty(revision))
                        {
                            ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_ThereIsNoRevisionForCFL"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning, "", "", "", 0);
                            return;
                        }

                        (factoryObj as UIUDOBean).LoadFromForm(bomForm, "Items");
                        factoryObj.Items.SetCurrentLine(evargs.Row - 1);
                        factoryObj.Items.U_Revision = revision;
                        var items = factoryObj.Items as BillOfMaterialItems;
                        first = evargs.Values.First();
                        items.RevisionName = first.Value["U_Description"].ToString();
                        (factoryObj as UIUDOBean).LoadToForm(bomForm, "Items");
                        (bomForm.Items.Item(evargs.ItemUID).Specific as SAPbouiCOM.Matrix).SetCellFocus(evargs.Row, 8);
                    }
                    else if (type == "CFL_ScrRev")
                    {
                        var first = evargs.Values.First();
                        var revision = first.Value["U_Code"].ToString();
                        (factoryObj as UIUDOBean).LoadFromForm(bomForm, "Scraps");
                        factoryObj.Scraps.SetCurrentLine(evargs.Row - 1);
                        factoryObj.Scraps.U_Revision = revision;
                        var scraps = factoryObj.Scraps as BillOfMaterialScraps;
                        first = evargs.Values.First();
                        scraps.RevisionName = first.Value["U_Description"].ToString();
                        (factoryObj as UIUDOBean).LoadToForm(bomForm, "Scraps");
                        (bomForm.Items.Item(evargs.ItemUID).Specific as SAPbouiCOM.Matrix).SetCellFocus(evargs.Row, 8);
                    }
                    else if (type == "CFL_CopRev")
                    {
                        var first = evargs.Values.First();
                        var revision = first.Value["U_Code"].ToString();
                        (factoryObj as UIUDOBean).LoadFromForm(bomForm, "CoProducts");
                        factoryObj.CoProducts.SetCurrentLine(evargs.Row - 1);
                        factoryObj.CoProducts.U_Revision = revision;
                        var coProducts = factoryObj.CoProducts as BillOfMaterialCoProducts;
                        first = evargs.Values.First();
                        coProducts.RevisionName = first.Value["U_Description"].ToString();
                        (factoryObj as UIUDOBean).LoadToForm(bomForm, "CoProducts");
                        (bomForm.Items.Item(evargs.ItemUID).Specific as SAPbouiCOM.Matrix).SetCellFocus(evargs.Row, 8);
                    }
                    else if (type == "CFL_PhaRev")
                    {
                        var first = evargs.Values.First();
                        var revision = first.Value["U_Code"].ToString();
                        (factoryObj as UIUDOBean).LoadFromForm(bomForm);
                        factoryObj.Phantoms.SetCurrentLine(evargs.Row - 1);
                        factoryObj.Phantoms.U_Revision = revision;
                        var phantoms = factoryObj.Phantoms;
                        first = evargs.Values.First();
                        phantoms.RevisionName = first.Value["U_Description"].ToString();
                        (factoryObj as UIUDOBean).LoadToForm(bomForm);
                        (bomForm.Items.Item(evargs.ItemUID).Specific as SAPbouiCOM.Matrix).SetCellFocus(evargs.Row, 7);
                    }
                    else if (type == "CFL_Bin")
                    {
                        // Any failure while applying the bin code is swallowed. The outer finally
                        // still switches the mode and unfreezes the form.
                        try
                        {
                            (factoryObj as UIUDOBean).LoadFromForm(bomForm);
                            factoryObj.Items.SetCurrentLine(evargs.Row - 1);
                            var items = factoryObj.Items;
                            // Only the first selected bin is used, and it is written to the Items
                            // row at the selected position.
                            items.U_BinCode = evargs.Values.First().Value["BinCode"].ToString();
                            (factoryObj as UIUDOBean).LoadToForm(bomForm);
                            return;
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit once the form has been found, including early returns and
                    // unrecognised selector types. An unchanged form in OK mode is moved to update
                    // mode so that the change can be saved. Forms in other modes, such as add,
                    // keep their mode.
                    if (bomForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        bomForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    bomForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Returns the one-based index of the first selected row in the named matrix, or -1 when
        /// none is selected. Rows after the first selection are not checked.
        /// </summary>
        private int GetSelectedRow(SAPbouiCOM.Form form, string matrixUid)
        {
            var matrix = form.Items.Item(matrixUid).Specific as SAPbouiCOM.Matrix;
            var selected = -1;
            // Matrix rows are numbered from 1 to RowCount, so an empty matrix skips the loop and
            // yields -1.
            for (var i = 1; i <= matrix.RowCount; i++)
            {
                if (matrix.IsRowSelected(i))
                {
                    selected = i;
                    break;
                }
            }

            return selected;
        }
    }
}
