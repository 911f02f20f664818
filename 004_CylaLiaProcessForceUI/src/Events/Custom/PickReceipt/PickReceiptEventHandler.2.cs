using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations;
using CylaLia.ProcessForce.UI.Mappers;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    using System;
    using PostSharp.Patterns.Diagnostics;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                //RequiredItem BaseLine Document linked object
                if (itemEvent.ItemUID == "preRqIMtx" && itemEvent.ColUID == "rqIBDECol")
                {
                    SAPbouiCOM.Matrix matrix = form.Items.Item(itemEvent.ItemUID).Specific;
                    SAPbouiCOM.Column column = matrix.Columns.Item(itemEvent.ColUID);
                    SAPbouiCOM.LinkedButton linkedButton = (SAPbouiCOM.LinkedButton)column.ExtendedObject;
                    // The column's original linked object is stored before the switch, because the
                    // purchase order case overwrites it on the shared column.
                    this.baseEntryOldLinkedObjectTypeValue = linkedButton.LinkedObject;
                    var objecttype = matrix.GetCellSpecific("rqIBDTCol", itemEvent.Row);
                    string documenttype = objecttype.Value;
                    string entry = matrix.GetCellSpecific("rqIBDECol", itemEvent.Row).Value;
                    switch (documenttype)
                    {
                        // This document type is not a standard object the linked button can open,
                        // so the form is opened directly and the default link is cancelled.
                        case "999000001":
                            FormOpener.OpenDocumentForm("DORBEFEN_6", entry, ObjectTypes.Item);
                            this.SetBubbleEvent(false);
                            break;
                        // Only the link target is changed here. The event keeps bubbling so the
                        // platform opens the purchase order.
                        case "22":
                            linkedButton.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_PurchaseOrder;
                            break;
                        default:
                            break;
                    }
                }

                //Required Item item link
                if (itemEvent.ItemUID == "preRqIMtx")
                {
                    String colUID = itemEvent.ColUID;
                    int cRow = itemEvent.Row;

                    var document = UdoFactoryClass.CreateDocument("", ObjectTypes.PickReceipt) as IPickReceipt;
                    ((UIUDOBean)document).LoadFromForm(form);

                    if (colUID.Equals("rqIItCCol"))
                    {
                        // Grid rows are 1-based and the document lines are 0-based, so row 3 maps
                        // to line 2. The pre-decrement changes cRow itself.
                        document.RequiredItems.SetCurrentLine(--cRow);
                        var itemCode = document.RequiredItems.U_ItemCode;
                        var revisionCode = document.RequiredItems.U_RevisionCode;

                        // Items without a bill of materials fall through to the default link
                        // behaviour, because bubbling is not cancelled.
                        if (!IsItemBillOfMaterials(itemCode)) { return; }

                        FormOpener.OpenBillOfMaterials(itemCode, revisionCode, false);
                        this.SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "oprCdCol")
                    {
                        // This handler and the bin allocation one reload the document with the
                        // extra flag, not with the first load above.
                        document = UdoFactoryClass.CreateDocument("", ObjectTypes.PickReceipt) as IPickReceipt;
                        ((UIUDOBean)document).LoadFromForm(form, true);
                        document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);

                        if (!string.IsNullOrEmpty(document.RequiredItems.U_OprCode))
                        {
                            var operationCode = ItemUtils.Technology.GetOperationCode("", document.RequiredItems.U_OprCode);
                            FormOpener.OpenMasterDataForm("DORBEFEN_14", operationCode, ObjectTypes.Operation, false);
                        }
                        // The default link is cancelled even when the line has no operation code,
                        // so nothing opens.
                        this.SetBubbleEvent(false);
                    }
                    else if (colUID.Equals("reIItCCol"))
                    {
                        // Here the item code is read straight from the line data source instead of
                        // the loaded document.
                        var itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_PRE1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
                        var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OIDT", "Code", "U_ItemCode", itemCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_1", code, ObjectTypes.ItemDefinition, false);
                        }
                        this.SetBubbleEvent(false);
                    }
                    else if (colUID.Equals("rqBinAlloc"))
                    {
                        try
                        {
                            document = UdoFactoryClass.CreateDocument("", ObjectTypes.PickReceipt) as IPickReceipt;

                            ((UIUDOBean)document).LoadFromForm(form, true);
                            // Pick lines are regenerated for all rows first. If that fails,
                            // nothing opens, but the finally block still cancels the link.
                            if (PickReceiptHelper.GeneratePickItemsForAllLines(itemEvent.CurrentForm, document))
                            {
                                ((UIUDOBean)document).LoadToForm(itemEvent.CurrentForm);
                            }
                            else
                            {
                                return;
                            }

                            ((CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt)document).ValidatePickedItemsQuantity();
                            document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            var itemManageType = global::CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType("", document.RequiredItems.U_ItemCode);
                            // Batch and serial items use their own selector, so only other item
                            // types reach the bin allocation form.
                            if (itemManageType == "B" || itemManageType == "S")
                            {
                                PickReceiptHelper.ShowSelector(itemEvent.CurrentForm, document, itemEvent.Row - 1);
                                return;
                            }
                            // The current line is set again before the picked quantity is checked.
                            document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                            if (document.RequiredItems.U_PickedQty == 0)
                            {
                                // Without a picked quantity there is nothing to allocate to bins.
                                // The exception is rethrown by the outer handler.
                                throw new Exception(Core.Translations.Translation.GetTranslatedMessage("PickQtyMustBeGreterThanZero"));
                            }

                            var binAllocationForm = new PickReceiptBinAllocationsForm(Core.Connection.ConnectionHolder.Application);
                            binAllocationForm.SetPathToFormXML("UI/Forms/Custom/PickReceiptSelectors/BinAllocations/PickReceiptBinAllocationsForm.xml");
                            var binAllocFormXml = binAllocationForm.LoadForm();
                            // The opened form's ID is stored on the parent form so the two can be
                            // paired later.
                            itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value = binAllocFormXml.UniqueID;
                            PickReceiptBinController.FillBinAllocationForm(binAllocFormXml, document, BinManageType.None, form.UniqueID, document.RequiredItems.U_LineNum);
                        }
                        finally
                        {
                            // Bubbling is cancelled on every path, including the early returns and
                            // thrown exceptions.
                            this.SetBubbleEvent(false);
                        }
                    } 
                    else if (colUID.Equals("OcrCodeDS"))
                    {
                        var itemEventFormUID = this.application.Forms.Item(itemEvent.FormUID);

                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.PickReceipt, "preRqIMtx", itemEvent.Row, itemEventFormUID, itemEvent.CurrentForm.UniqueID, Objects.PickReceipt.ToString());
                        this.SetBubbleEvent(false, "");
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// The item counts as having a bill of materials when any bill of materials record
        /// references its item code.
        /// </summary>
        private bool IsItemBillOfMaterials(string itemCode)
        {
            return !string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OBOM", "Code", "U_ItemCode", itemCode));
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;


                // A missing "Load" source or a non-numeric value is swallowed here, so the reload
                // then proceeds as normal.
                try
                {

                    // The "Load" user data source counts the grid reloads still to skip. Each
                    // reload cancels one and decrements it, so a value of 2 skips the next two
                    // loads and lets the third through.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
