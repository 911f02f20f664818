/*
 * Replaces three choose-from-list lookups on the pick receipt form with custom selection before
 * the standard list opens. For the distribution-rule list it either writes the codes straight into
 * the matrix row or opens a distribution rule selection form seeded with that row's five OCR
 * codes. For the revision list it opens a data selector filled by a query of the row item's
 * revisions. For the item list it gathers the substitutes plus the original item, opens a
 * selector, and records the clicked row per form in SubstituteRowNo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System.Data;
using CylaLia.ProcessForce.API.Resources.ItemDetails;
using CylaLia.ProcessForce.UI.Events.Custom.Document.Operation;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using SAPbobsCOM;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Externals;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            try
            {
                if (cflEvent.ChooseFromListUID == "CFL_Ocr_Code") // Open Formularz selectDistributionRule
                {
                    // When UseMultiDimensions returns 0, the custom form opens and the standard
                    // list is cancelled. With any other value the event is not cancelled, so the
                    // standard list proceeds.
                    if (DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                    {
                        this.OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                        SetBubbleEvent(false, "");
                    }
                    else
                    {
                        DistributionRules.DistributionRules.UseMultiDimensions();
                    }
                }
                if (cflEvent.ChooseFromListUID == "CFL_Rev_Code")
                {
                    // Matrix rows count from 1 and data source offsets from 0, so clicking row 3
                    // reads offset 2.
                    string itemCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_PRE1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                    // An empty item code skips the selector, but the standard list is still
                    // cancelled below.
                    if (!String.IsNullOrEmpty(itemCode))
                    {
                        DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOMREVISIONLIST");
                        // String.Format receives five arguments in this order: the four translated
                        // status names, then the item code with its quotes escaped.
                        DataSelectorForm.DataTable = String.Format(QueryResourceManager.GetResurce("GetItemRevisionsWithStatuses"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS"), EscapeSqlLiteral(itemCode));
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.InfoMessage = string.Empty;
                        DataSelectorForm.FormUid = FormUID;
                        DataSelectorForm.GridCaptions = new string[] { CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_IDT_Code"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_IDT_Description"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_IDT_Status") };
                        // The selector is configured through static properties, so every property
                        // above must be set before OpenForm is called.
                        DataSelectorForm.OpenForm(cflEvent.ChooseFromListUID, itemEvent, true);
                    }
                    SetBubbleEvent(false);
                }
                if (cflEvent.ChooseFromListUID == "CFL_Item_Code")
                {
                    Form currentForm = itemEvent.CurrentForm;
                    try
                    {
                        // The document is built from the form's current contents so the clicked
                        // line's fields can be read.
                        IPickReceipt pickReceipt = (IPickReceipt)UdoFactoryClass.CreateDocument("", ObjectTypes.dorbefen_PickReceiptDoc);
                        (pickReceipt as UIUDOBean).LoadFromForm(currentForm);
                        pickReceipt.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

                        // A line with a picked quantity above zero keeps its item. The early
                        // return still runs the finally block, which cancels the event and
                        // releases the form.
                        if (pickReceipt.RequiredItems.U_PickedQty > 0)
                        {
                            return;
                        }
                        // The original item is looked up from the line's base entry, line number
                        // and reference. No item code means there is nothing to substitute.
                        SubstituteTools.Substitute originalItem = SubstituteTools.GetOriginalItemData("", pickReceipt.RequiredItems.U_BaseEntry, pickReceipt.RequiredItems.U_BaseLineNo, pickReceipt.RequiredItems.U_BaseRef);
                        if (String.IsNullOrEmpty(originalItem.ItemCode))
                        {
                            return;
                        }

                        // The base document's item and revision are passed to the substitute
                        // lookup along with the original item.
                        Tuple<String, String> baseDocData = SubstituteTools.GetBaseDocumentData("", pickReceipt.RequiredItems.U_BaseEntry);
                        (string ItemCode, string RevisionCode) = baseDocData;
                        if (String.IsNullOrEmpty(ItemCode))
                        {
                            return;
                        }
                        List<SubstituteTools.Substitute> items = SubstituteTools.GetSubstituteData("", originalItem, ItemCode, RevisionCode, pickReceipt.RequiredItems.U_BaseEntry, pickReceipt.RequiredItems.U_BaseLineNo, pickReceipt.RequiredItems.U_BaseRef);
                        // When no substitutes are found, a status bar message names the original
                        // item and no selector opens.
                        if (items.Count == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_PickOrder_ThereAreNoSubstitutesDefinedForThisItemOrTheyAreNoAvailableInWarehouse", originalItem.ItemCode);
                            return;
                        }
                        // The original item is appended after the substitutes, so the selector
                        // lists it alongside them.
                        items.Add(originalItem);
                        OpenDataSelectorForm(currentForm, items, originalItem.WarehouseCode, cflEvent.ChooseFromListUID, itemEvent);

                        // Entries are keyed by the form's unique ID and hold the zero-based row.
                        // Opening again on the same form overwrites the entry, so only the latest
                        // row per form is kept.
                        String parentRowIndex = currentForm.UniqueID;
                        if (SubstituteRowNo.ContainsKey(parentRowIndex))
                        {
                            SubstituteRowNo[parentRowIndex] = itemEvent.Row - 1;
                        }
                        else
                        {
                            SubstituteRowNo.Add(parentRowIndex, itemEvent.Row - 1);
                        }
                    }
                    finally
                    {
                        // This runs on every exit path, including the early returns, so the
                        // standard item list never opens for this lookup.
                        SetBubbleEvent(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                    }
                }
            }
            catch
            {
                throw;
            }


        }
        /// <summary>
        /// Doubles single quotes for use inside a SQL string literal, so O'Ring becomes O''Ring. A
        /// null value is returned unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// First tries to write OCR codes gathered from the matrix directly into the document. It
        /// opens the selection form only when there are no such codes or the write does not
        /// succeed.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            Form PickReceiptForm = this.application.Forms.Item(ParentForm);
            string sOcrCode = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);

            bool iResult = false;
            // Direct writing is attempted only when codes were found and the event came from the
            // preRqIMtx matrix.
            if (!String.IsNullOrEmpty(sOcrCode) && itemEvent.ItemUID.Equals("preRqIMtx"))
            {
                iResult = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.dorbefen_PickReceiptDoc, "preRqIMtx", itemEvent.Row, PickReceiptForm, sOcrCode);
            }

            if (String.IsNullOrEmpty(sOcrCode) || !iResult)
            {
                // The newly loaded form is then read back as the application's active form.
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                Form selectDistributionRuleForm = ConnectionHolder.Application.Forms.ActiveForm;


                try
                {
                    // The form stays frozen while its data sources are filled, and the finally
                    // block unfreezes it even if loading fails.
                    selectDistributionRuleForm.Freeze(true);
                    // The parent form ID and the 1-based row are stored on the selection form so
                    // its result can be tied back to this document line.
                    selectDistributionRuleForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                    selectDistributionRuleForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                    List<string> ocrCodes = new List<string>();
                    {
                        IPickReceipt currentDoc = (IPickReceipt)UdoFactoryClass.CreateDocument("", ObjectTypes.dorbefen_PickReceiptDoc);
                        (currentDoc as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm)); // Z Matrixa i Headera pobrane są kody OCR do przekazania
                        selectDistributionRuleForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = API.Documents.SelectDistributionRule.Objects.Items.ToString();
                        // Here row is converted to a zero-based line index, matching the
                        // conversion used in the lookup handler.
                        currentDoc.RequiredItems.SetCurrentLine(row - 1);
                        // The five dimension codes are added in order 1 to 5, giving
                        // LoadDistributionRules an array of five entries.
                        ocrCodes.Add(currentDoc.RequiredItems.U_OcrCode);
                        ocrCodes.Add(currentDoc.RequiredItems.U_OcrCode2);
                        ocrCodes.Add(currentDoc.RequiredItems.U_OcrCode3);
                        ocrCodes.Add(currentDoc.RequiredItems.U_OcrCode4);
                        ocrCodes.Add(currentDoc.RequiredItems.U_OcrCode5);
                    }

                    SelectDistributionRuleEventHandler.LoadDistributionRules(selectDistributionRuleForm, ocrCodes.ToArray());
                }
                finally
                {
                    selectDistributionRuleForm.Freeze(false);
                    // The choose-from-list event is cancelled whenever the selection form was
                    // opened.
                    SetBubbleEvent(false, "");
                }

            }
        }
    }
}
