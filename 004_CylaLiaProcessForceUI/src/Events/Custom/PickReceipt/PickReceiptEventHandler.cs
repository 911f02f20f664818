/*
 * Reacts to events on the pick receipt form. When the picked-quantity column of a required-items
 * matrix row changes, it reads the whole document from the form. It then removes that row's picked
 * lines that are not yet receipted and builds new ones according to the item's manage type: one
 * batch line for batch items, one line per serial for serial items, and none for other items. Bin
 * allocations and prices are then recalculated, and the result is written back to the form. On
 * activation, focus is sent to a stored assigned form if one is set.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Assigners.Base;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickReceipt;

using SAPbouiCOM;

using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptEventHandler : ApplicationItemEvent
    {
        #region Constructor
        /// <summary>
        /// Sets up resize state, an empty validation list, the layout info read from the form XML
        /// and a restore helper before any event arrives.
        /// </summary>
        public PickReceiptEventHandler()
        {
            this.isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
            this.InitializeFormResizeInfo();
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Rebuilds the resize info from the form's XML layout path.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo("UI/Forms/Custom/PickReceipt/DORBEFEN_PickReceiptForm.xml");
        }
        #endregion
        #region Event Logic
        void GeneratePickedItems(PItemEvent itemEvent)
        {
            // Runs only when the watched matrix column actually changed, so other edits or clicks
            // on the form do nothing here.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "preRqIMtx" && itemEvent.ColUID == "rqIPiQCol")
            {
                Form form = itemEvent.CurrentForm;
                // Freezing stops the form redrawing during the bulk row changes; the finally block
                // unfreezes it even when generation fails.
                form.Freeze(true);
                try
                {
                    // The form is the working copy: an empty document is created, filled from the
                    // form, edited in memory and loaded back at the end.
                    IPickReceipt obj = API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PickReceipt) as IPickReceipt;
                    ((API.Core.UIUDOBean)obj).LoadFromForm(form);
                    obj.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
                    string elementManageType = ItemUtils.GetItemManageType("", obj.RequiredItems.U_ItemCode);
                    if (elementManageType == "B")
                    {
                        // Collects the line numbers of picked lines that belong to this required
                        // line, so they can be matched while the collection is being edited.
                        List<int> lstBatchUID = obj.PickedItems.Where(rel => rel.U_ReqItmLn == obj.RequiredItems.U_LineNum).Select(rl => rl.U_LineNum).ToList();

                        // Walks backwards so that deleting a row does not shift the positions of
                        // rows not yet visited; lines already receipted are kept.
                        for (int i = obj.PickedItems.Count - 1; i >= 0; i--)
                        {
                            obj.PickedItems.SetCurrentLine(i);
                            if (lstBatchUID.Contains(obj.PickedItems.U_LineNum) && obj.PickedItems.U_Receipted == "N")
                            {
                                obj.PickedItems.DelRowAtPos(i);
                            }
                        }
                    }
                    else if (elementManageType == "S")
                    {
                        // Removes picked lines of this required line whose receipted flag is
                        // anything other than "Y". Indices are sorted descending so each deletion
                        // leaves the remaining indices valid.
                        var indices = obj.PickedItems.Select((px, i) => (px, i)).Where(t => t.px.U_ReqItmLn == obj.RequiredItems.U_LineNum && t.px.U_Receipted != "Y").OrderByDescending(t => t.i).Select(t => t.i).ToList();
                        indices.ForEach(p =>
                        {
                            obj.PickedItems.DelRowAtPos(p);
                        });
                    }
                    else if (elementManageType == "N")
                    {
                        // No picked rows are removed for this type; the quantity is cleared and
                        // then set back to the value read from the form.
                        double qty = obj.RequiredItems.U_PickedQty;
                        obj.RequiredItems.U_PickedQty = 0;
                        obj.RequiredItems.U_PickedQty = qty;
                    }
                    // New picked lines are built only for a positive quantity; at zero the old
                    // lines are simply removed.
                    if (obj.RequiredItems.U_PickedQty > 0)
                    {
                        if (elementManageType == "B")
                        {
                            // Looks up the DocNum of the base document whose DocEntry is the
                            // required line's base entry, and passes it to batch generation
                            // together with this document's number.
                            string DocNum = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocNum", "DocEntry", obj.RequiredItems.U_BaseEntry).ToString();

                            var dtls = BatchNumberGenerator.GenerateBatch("",
                                obj.RequiredItems.U_ItemCode, obj.RequiredItems.U_Classification, obj.RequiredItems.U_RevisionCode, "", false, DocNum,
                                obj.DocNum.ToString());

                            // For a base reference of "HR" with the config batch flag set to "Y",
                            // the generated batch number is replaced by the one stored on the base
                            // document. If that is empty, a warning is shown and processing
                            // continues with the empty value.
                            if (obj.RequiredItems.U_BaseRef == "HR" && QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_BatchCreate") == "Y")
                            {
                                dtls.DistNumber = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OMOR", "U_DistNumber", "DocEntry", obj.RequiredItems.U_BaseEntry);
                                if (string.IsNullOrEmpty(dtls.DistNumber))
                                {
                                    ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_BatchNumerIsNullAndOptionIsChecked").ToString(), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                                }
                            }
                            // Reuses the last picked line if it is empty, otherwise appends one,
                            // so an existing filled line is never overwritten.
                            obj.PickedItems.SetCurrentLine(obj.PickedItems.Count - 1);
                            if (((obj.PickedItems as PickReceiptPickedItems)).IsRowFilled())
                            {
                                obj.PickedItems.Add();
                            }
                            obj.PickedItems.U_BnDistNumber = dtls.DistNumber;
                            obj.PickedItems.U_SupNumber = dtls.SuppNumber;
                            obj.PickedItems.U_BnQCStatus = dtls.QCStatus;
                            obj.PickedItems.U_BnStatus = dtls.Status;
                            obj.PickedItems.U_BnMnfDate = dtls.ManufacturingDate;
                            obj.PickedItems.U_BnInDate = dtls.AdmissionDate;
                            obj.PickedItems.U_BnExpDate = dtls.ExpiryDate;
                            // The expiry time field takes the same value as the expiry date.
                            obj.PickedItems.U_BnExpTime = dtls.ExpiryDate;
                            obj.PickedItems.U_BnConsDate = dtls.ConsumeDate;
                            obj.PickedItems.U_BnInspDate = dtls.InspectionDate;
                            obj.PickedItems.U_BnLInspDate = dtls.LastInspectionDate;
                            obj.PickedItems.U_BnNInspDate = dtls.NextInspectionDate;
                            obj.PickedItems.U_BnWConsDate = dtls.WarningConsumeDate;
                            obj.PickedItems.U_BnWExpDate = dtls.WarningExpiryDate;
                            obj.PickedItems.U_Origin = dtls.Origin;
                            obj.PickedItems.U_BestBefDate = dtls.BestBeforeDate;
                            obj.PickedItems.U_ItemCode = obj.RequiredItems.U_ItemCode;
                            obj.PickedItems.U_Revision = obj.RequiredItems.U_RevisionCode;
                            // A batch item gets a single picked line carrying the whole picked
                            // quantity.
                            obj.PickedItems.U_Quantity = obj.RequiredItems.U_PickedQty;
                            obj.PickedItems.U_Receipted = "N";
                            obj.PickedItems.U_ReqItmLn = obj.RequiredItems.U_LineNum;
                            // Add is called again after the batch line is filled.
                            obj.PickedItems.Add();
                        }
                        else if (elementManageType == "S")
                        {
                            // Serial items are counted in whole units, so the quantity is
                            // truncated and written back. For example, 2.7 becomes 2 and two
                            // serials are requested.
                            int intNumberToGenerate2 = (int)obj.RequiredItems.U_PickedQty;
                            obj.RequiredItems.U_PickedQty = intNumberToGenerate2;
                            obj.PickedItems.SetCurrentLine(obj.PickedItems.Count - 1);
                            if (intNumberToGenerate2 > 0)
                            {
                                int NoSerialCount;
                                int NoLotCount;
                                int NumberToGenerate;
                                var generatedSerialInfos = API.Generators.SerialNumberGenerator.GenerateSerials("", obj.RequiredItems.U_ItemCode, obj.RequiredItems.U_Classification, intNumberToGenerate2, out NoSerialCount, out NoLotCount, out NumberToGenerate);
                                // Each returned serial becomes its own line with quantity 1. The
                                // last empty line is reused before new ones are added.
                                foreach (var serialInfo in generatedSerialInfos)
                                {
                                    if (((obj.PickedItems as PickReceiptPickedItems)).IsRowFilled())
                                    {
                                        obj.PickedItems.Add();
                                    }
                                    obj.PickedItems.U_ItemCode = obj.RequiredItems.U_ItemCode;
                                    obj.PickedItems.U_Revision = obj.RequiredItems.U_RevisionCode;
                                    obj.PickedItems.U_Quantity = 1;
                                    obj.PickedItems.U_SnLotNumber = serialInfo.LotNumber;
                                    obj.PickedItems.U_SnMnfNumber = serialInfo.ManufacturingSerialNumber;
                                    obj.PickedItems.U_SnDistNumber = serialInfo.SerialNumber;
                                    obj.PickedItems.U_ReqItmLn = obj.RequiredItems.U_LineNum;
                                }
                            }
                        }

                        // Only reached for a positive quantity, after the new picked lines exist.
                        obj.RequiredItems.CreateDefaultBinAllocation();
                    };
                    (obj.RequiredItems as PickReceiptRequiredItems).SetBinAllocations();
                    (obj.RequiredItems as PickReceiptRequiredItems).UpdateReciptPrice();
                    ((API.Core.UIUDOBean)obj).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Wraps any failure while keeping the original as the inner exception.
                    throw new OperationFailedException(ex.Message, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
        /// <summary>
        /// If the activated form stores an assigned form UID in "AssgForm", that form is brought to
        /// front and the event stops bubbling.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form SourceForm = itemEvent.CurrentForm;
                var frmUID = SourceForm.DataSources.UserDataSources.Item("AssgForm").Value;
                if (!string.IsNullOrEmpty(frmUID))
                {
                    try
                    {
                        // Item throws when no open form has that UID; control then goes to the
                        // catch below.
                        SourceForm = ConnectionHolder.Application.Forms.Item(frmUID);
                        SourceForm.Select();
                        this.SetBubbleEvent(false);
                    }
                    catch
                    {
                        try
                        {
                            // Clears the stored UID on whichever form SourceForm refers to at this
                            // point, so a missing assigned form is not looked up again. Any
                            // failure here is ignored.
                            SourceForm.DataSources.UserDataSources.Item("AssgForm").Value = string.Empty;
                        }
                        catch
                        {

                        }
                    }

                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }        
        #endregion

    }
}
