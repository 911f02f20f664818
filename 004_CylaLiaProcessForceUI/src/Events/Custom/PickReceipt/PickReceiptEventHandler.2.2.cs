/*
 * Reacts to rows chosen in data selectors opened from the pick receipt form and writes the choices
 * back into that form. Each call checks the master form type and then branches on the selector
 * type. Quality control tests go to a shared helper, substitute items replace or extend
 * required-item lines, and selected manufacturing orders feed an action that fills the document.
 * Any other selector type sets one line's revision code. The editing branches follow one pattern:
 * load the form into a pick receipt document object, change its required-item lines, load it back
 * to the form and move the form into update mode. AddSubstituteLine builds each appended
 * substitute line by copying the base line's fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Events;
using CylaLia.Core.Logging;
using CylaLia.Core.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Resources.ResourceSetup;
using CylaLia.ProcessForce.UI.Events.Custom.Common;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Handles every data selector result for this form. FormUID names the form the selector
        /// was opened from, and evargs.Values holds the chosen rows, each a dictionary of column
        /// name to value.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Selections from other forms' selectors and empty selections are ignored, so
                // every branch below can rely on at least one chosen row.
                if (evargs.MasterFormTypeEx == "DORBEFEN_PickReceipt" && evargs.Values != null && evargs.Values.Count > 0)
                {
                    switch (evargs.Type)
                    {
                        // Creating a test or pool passes the form's quality control data along
                        // with the selection; opening one needs only the selection.
                        case "DORBEFEN_CreateQCT":
                            QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, PickReceiptForm.QualityControlData);
                            break;
                        case "DORBEFEN_OpenQCT":
                            QualityControlTestTools.OpenQCTestOrPool(evargs);
                            break;
                        // Handles a substitute item chosen for the required-item line recorded in
                        // SubstituteRowNo under this form's UID. If no line was recorded for the
                        // form, the selection is dropped.
                        case "CFL_Item_Code":
                            {
                                var activeForm = ConnectionHolder.Application.Forms.Item(FormUID);
                                try
                                {
                                    if (SubstituteRowNo.ContainsKey(FormUID) && evargs.Values.Count > 0)
                                    {
                                        var sourceData = evargs.Values;
                                        var headerData = sourceData.Values.FirstOrDefault();
                                        // The first selected row is only checked for null here. If
                                        // it is missing, nothing is written.
                                        if (headerData != null)
                                        {
                                            // Freezing stops the form from redrawing while its
                                            // lines are rewritten. The finally block below
                                            // unfreezes it again.
                                            activeForm.Freeze(true);
                                            bool anyAdded = false;
                                            // itemCounter counts every selected row, duplicates
                                            // included, so only the first row in the selection can
                                            // overwrite the base line. If that first row is a
                                            // duplicate, no row overwrites the base line and every
                                            // later accepted row is appended.
                                            var itemCounter = 0;

                                            var itemRowNo = SubstituteRowNo[FormUID];

                                            // The document object is filled from the form's
                                            // current data, so changes apply to what is shown. It
                                            // is written back only if a substitute was accepted.
                                            IPickReceipt udoForm = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_PickReceipt);
                                            ((UIUDOBean)udoForm).LoadFromForm(activeForm);
                                            // Places the required-items cursor on the base line,
                                            // which the first accepted substitute overwrites.
                                            udoForm.RequiredItems.SetCurrentLine(itemRowNo);

                                            foreach (var sourceHeader in sourceData.Values)
                                            {
                                                itemCounter++;
                                                var substituteCode = sourceHeader["SubCode"].ToString();
                                                var revisionCode = sourceHeader["SubRevCode"].ToString();

                                                // A substitute is skipped with a status bar warning
                                                // when its item code and revision both already
                                                // appear on one required line, compared
                                                // case-insensitively. For example, selecting A with
                                                // revision 01 is rejected when a line holds a with
                                                // revision 01.
                                                if (udoForm.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase)
                                                     && p.U_RevisionCode.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                                                {
                                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning",
                                                                    substituteCode, revisionCode),
                                                          BoMessageTime.bmt_Short,
                                                          BoStatusBarMessageType.smt_Warning);
                                                    continue;
                                                }
                                                // ReqQty is converted with the invariant culture, so
                                                // a textual quantity is read the same way whatever
                                                // the user's regional settings are.
                                                var qty = Convert.ToDouble(sourceHeader["ReqQty"], System.Globalization.CultureInfo.InvariantCulture);
                                                // The first selected row replaces item, revision and
                                                // planned quantity on the base line in place. Later
                                                // rows become new lines built from the base line.
                                                if (itemCounter == 1)
                                                {
                                                    udoForm.RequiredItems.U_ItemCode = substituteCode;
                                                    udoForm.RequiredItems.U_RevisionCode = revisionCode;
                                                    udoForm.RequiredItems.U_PlannedQty = qty;
                                                }
                                                else
                                                {
                                                    AddSubstituteLine(udoForm, itemRowNo, substituteCode, revisionCode, qty);
                                                }

                                                anyAdded = true;
                                            }

                                            // The form is rewritten only when at least one
                                            // substitute was accepted. If every selection was a
                                            // duplicate, the form keeps its data and mode.
                                            if (anyAdded)
                                            {
                                                ((UIUDOBean)udoForm).LoadToForm(activeForm);
                                                // Any mode other than add is switched to update,
                                                // which marks the form as changed. Add mode is kept
                                                // as it is.
                                                if (activeForm.Mode != BoFormMode.fm_ADD_MODE)
                                                {
                                                    activeForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                                }
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    // Runs even when nothing was written, so the form is unfrozen
                                    // and its COM reference released on every path through this
                                    // branch.
                                    activeForm.Freeze(false);
                                    Memory.ReleaseComObject(activeForm);
                                }
                                break;
                            }

                        // Adds substitutes for the first line selected in the required-items
                        // matrix. Unlike the branch above, every accepted row is appended and the
                        // selected line itself is left unchanged.
                        case "NewSubstLine":
                            var activeForm2 = ConnectionHolder.Application.Forms.Item(FormUID);
                            // Starting from 0 in selection order gives the first row the user
                            // selected, as a 1-based matrix row number. A value below 1 means
                            // nothing is selected.
                            int no = ((Matrix)activeForm2.Items.Item("preRqIMtx").Specific).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                            try
                            {
                                // Returning from inside the try still runs the finally block,
                                // which unfreezes and releases the form.
                                if (evargs == null || evargs.Values == null || evargs.Values.Count == 0 || no < 1)
                                    return;
                                var sourceData = evargs.Values;
                                activeForm2.Freeze(true);
                                bool anyAdded = false;
                                // Converts the 1-based matrix row to a 0-based line index, so
                                // matrix row 3 becomes line index 2.
                                var itemRow = no - 1;

                                IPickReceipt udoForm = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_PickReceipt);
                                ((UIUDOBean)udoForm).LoadFromForm(activeForm2);
                                udoForm.RequiredItems.SetCurrentLine(itemRow);

                                foreach (var sourceHeader in sourceData.Values)
                                {
                                    var substituteCode = sourceHeader["SubCode"].ToString();
                                    var revisionCode = sourceHeader["SubRevCode"].ToString();

                                    if (udoForm.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase)
                                         && p.U_RevisionCode.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning",
                                                        substituteCode, revisionCode),
                                              BoMessageTime.bmt_Short,
                                              BoStatusBarMessageType.smt_Warning);
                                        continue;
                                    }
                                    var qty = Convert.ToDouble(sourceHeader["ReqQty"], System.Globalization.CultureInfo.InvariantCulture);
                                    AddSubstituteLine(udoForm, itemRow, substituteCode, revisionCode, qty);
                                    anyAdded = true;
                                }

                                if (anyAdded)
                                {
                                    ((UIUDOBean)udoForm).LoadToForm(activeForm2);
                                    if (activeForm2.Mode != BoFormMode.fm_ADD_MODE)
                                    {
                                        activeForm2.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                            finally
                            {
                                activeForm2.Freeze(false);
                                Memory.ReleaseComObject(activeForm2);
                            }
                            break;

                        case "MOR_OPR":
                            CopyFromOperation(FormUID, evargs);
                            break;
                        // Fills the document from the selected manufacturing orders through the
                        // create-pick-receipt-for-production-receipt action.
                        case "MOR_ALL":
                            {
                                SAPbouiCOM.Form activeForm;
                                // If the form cannot be fetched by its UID, the selection is
                                // dropped without any message.
                                try
                                {
                                    activeForm = ConnectionHolder.Application.Forms.Item(FormUID);
                                }
                                catch
                                {
                                    return;
                                }

                                try
                                {
                                    activeForm.Select();
                                    activeForm.Freeze(true);

                                    IPickReceipt udoForm = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PickReceipt);
                                    ((UIUDOBean)udoForm).LoadFromForm(activeForm);

                                    ICreatePickReceiptForProductionReceiptInternal act = (ICreatePickReceiptForProductionReceiptInternal)UdoFactoryClass.CreateAction(string.Empty, ActionType.CreatePickReceiptForProductionReceipt);
                                    // Values is cast to a sorted list of row dictionaries. Each
                                    // selected order contributes its DocEntry, which has to be
                                    // stored as a boxed int for the unboxing cast to succeed.
                                    foreach (var item in (SortedList<int, Dictionary<string, object>>)evargs.Values)
                                    {
                                        act.AddManufacturingOrderDocEntry((int)item.Value["DocEntry"]);
                                    };
                                    // DoAction takes the document by reference, so udoForm may
                                    // point to a different object afterwards. The calls that
                                    // follow use whatever object it holds then.
                                    act.DoAction(ref udoForm);
                                    ((CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt)udoForm).FillAllUserDataSource(activeForm);
                                    ((UIUDOBean)udoForm).LoadToForm(activeForm);
                                    // Only OK mode is switched to update here. Add mode and the
                                    // other modes are left as they are.
                                    if (activeForm.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        activeForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                                finally
                                {
                                    activeForm.Freeze(false);
                                }

                                return;
                            }
                        // Any other selector type is treated as a revision choice for the line in
                        // evargs.Row. The first chosen row's U_Code becomes that line's revision
                        // code.
                        default:
                            {
                                SAPbouiCOM.Form activeForm;
                                try
                                {
                                    activeForm = ConnectionHolder.Application.Forms.Item(FormUID);
                                }
                                catch
                                {
                                    return;
                                }
                                try
                                {
                                    activeForm.Select();
                                    activeForm.Freeze(true);
                                    // In this branch the mode changes before the document is
                                    // loaded, and only when the form is in OK mode.
                                    if (activeForm.Mode == BoFormMode.fm_OK_MODE)
                                    {
                                        activeForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    IPickReceipt udoPm = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_PickReceipt);
                                    ((IUIPickReceipt)udoPm).LoadFromForm(activeForm);

                                    // evargs.Row is 1-based, so row 1 addresses line index 0.
                                    udoPm.RequiredItems.SetCurrentLine(evargs.Row - 1);
                                    var prri = udoPm.RequiredItems;
                                    // Only the first entry of the sorted list is used, even if
                                    // several rows were chosen.
                                    var item = ((SortedList<int, Dictionary<string, object>>)evargs.Values).First();
                                    prri.U_RevisionCode = item.Value["U_Code"].ToString();
                                    ((IUIPickReceipt)udoPm).LoadToForm(activeForm);
                                }
                                finally
                                {
                                    activeForm.Freeze(false);
                                }
                                return;
                            }

                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends a required-item line that carries the base line's references, warehouse,
        /// account, distribution codes, project, business partner and operation code, but holds the
        /// substitute's item, revision and planned quantity. The document object is changed in
        /// place, and the caller loads it back to the form.
        /// </summary>
        private void AddSubstituteLine(IPickReceipt udo, int baseItemRowIndex, string substituteItemCode, string substituteItemRevision, double plannedQty)
        {

            // Every base value is read before the cursor moves, because each property access on
            // RequiredItems works on whichever line is current.
            udo.RequiredItems.SetCurrentLine(baseItemRowIndex);
            var baseLineNo = udo.RequiredItems.U_BaseLineNo;
            var baseEntry = udo.RequiredItems.U_BaseEntry;
            var itemCode = udo.RequiredItems.U_ItemCode;
            var revisionCode = udo.RequiredItems.U_RevisionCode;
            var dstWhsCode = udo.RequiredItems.U_DstWhsCode;
            var qty = udo.RequiredItems.U_PlannedQty;
            var accCode = udo.RequiredItems.U_AccCode;
            var ocrCode = udo.RequiredItems.U_OcrCode;
            var ocrCode2 = udo.RequiredItems.U_OcrCode2;
            var ocrCode3 = udo.RequiredItems.U_OcrCode3;
            var ocrCode4 = udo.RequiredItems.U_OcrCode4;
            var ocrCode5 = udo.RequiredItems.U_OcrCode5;
            var project = udo.RequiredItems.U_Project;
            var bp = udo.RequiredItems.U_BPCode;
            var orderRefId = ((PickReceiptRequiredItems)udo.RequiredItems).U_OprCode;
            var baseRef = udo.RequiredItems.U_BaseRef;
            var docType = udo.RequiredItems.U_DocType;

            // The last line is reused when IsRowFilled reports it as not filled; otherwise a new
            // line is added. For example, with four filled lines, a fifth is added and filled.
            udo.RequiredItems.SetCurrentLine(udo.RequiredItems.Count - 1);
            if (((PickReceiptRequiredItems)udo.RequiredItems).IsRowFilled())
            {
                udo.RequiredItems.Add();
            }
            udo.RequiredItems.U_DocType = "60";
            udo.RequiredItems.U_BaseLineNo = baseLineNo;
            udo.RequiredItems.U_BaseEntry = baseEntry;
            udo.RequiredItems.U_BaseRef = baseRef;
            // U_BaseType gets a fixed value instead of one copied from the base line, unlike the
            // other reference fields.
            udo.RequiredItems.U_BaseType = "999000001";
            udo.RequiredItems.U_DocType = docType;
            udo.RequiredItems.U_ItemCode = itemCode;
            udo.RequiredItems.U_RevisionCode = revisionCode;
            udo.RequiredItems.U_DstWhsCode = dstWhsCode;
            udo.RequiredItems.U_PlannedQty = qty;
            udo.RequiredItems.U_AccCode = accCode;
            udo.RequiredItems.U_OcrCode = ocrCode;
            udo.RequiredItems.U_OcrCode2 = ocrCode2;
            udo.RequiredItems.U_OcrCode3 = ocrCode3;
            udo.RequiredItems.U_OcrCode4 = ocrCode4;
            udo.RequiredItems.U_OcrCode5 = ocrCode5;
            udo.RequiredItems.U_Project = project;
            udo.RequiredItems.U_BPCode = bp;
            ((PickReceiptRequiredItems)udo.RequiredItems).U_OprCode = orderRefId;

            // These assignments overwrite the item, revision and quantity copied just above, so
            // only the other copied fields keep the base line's values.
            udo.RequiredItems.U_ItemCode = substituteItemCode;
            udo.RequiredItems.U_RevisionCode = substituteItemRevision;
            udo.RequiredItems.U_PlannedQty = plannedQty;
            // Adds a further line after the substitute. The next call reuses it when IsRowFilled
            // treats it as not filled, instead of adding another.
            udo.RequiredItems.Add();
        }

    }
}
