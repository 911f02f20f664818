/*
 * Handles the results of data-selection dialogs opened from the "DORBEFEN_PickReceipt" form,
 * choosing the work by the selection type. Quality control test requests are passed to
 * QualityControlTestTools, and operation copies go to CopyFromOperation. The substitute-item and
 * manufacturing-order cases share one pattern: freeze the form, load its contents into a pick
 * receipt document object, change that object, write it back with LoadToForm, and adjust the form
 * mode. Each of these cases unfreezes and releases the form in a finally block. AddSubstituteLine
 * is the shared helper that appends a substitute row cloned from a base row.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Actions.CreateMaterialIssueForDocument;
using CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.MaterialIssue;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.DataMigration;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Selections from other form types, or with null or empty values, are ignored before the
        /// switch, so each case can assume at least one selected row.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "DORBEFEN_PickReceipt" && evargs.Values != null)
            {
                if (evargs.Values.Count == 0)
                    return;
                switch (evargs.Type)
                {
                    case "DORBEFEN_CreateQCT":
                        {
                            // Passes the form's quality control data so the tool can build a test
                            // or pool for the selected rows.
                            QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, PickReceiptForm.QualityControlData);
                            break;
                        }
                    case "DORBEFEN_OpenQCT":
                        {
                            QualityControlTestTools.OpenQCTestOrPool(evargs);
                            break;
                        }
                    // Replaces or extends the required-item row recorded for this form in
                    // SubstituteRowNo; forms without an entry there are left untouched.
                    case "CFL_Item_Code":
                        {
                            var parentForm = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                            try
                            {
                                if (SubstituteRowNo.ContainsKey(FormUID) && evargs.Values.Count > 0)
                                {
                                    var result = evargs.Values;
                                    // Stops when the first selected row is null. The finally block
                                    // still unfreezes and releases the form even though it was
                                    // never frozen.
                                    if (result.Values.FirstOrDefault() == null)
                                        break;
                                    // Freezing keeps the form from repainting while the object is
                                    // loaded, edited and written back.
                                    parentForm.Freeze(true);

                                    var anySubstituteAdded = false;
                                    // rowCount counts every selected row, duplicates included.
                                    // Only the first selected row can overwrite the current line;
                                    // if that row is skipped as a duplicate, the base line stays
                                    // as it was and later rows become new lines.
                                    var rowCount = 0;
                                    var currentRow = SubstituteRowNo[FormUID];

                                    // The document object is built empty and then filled from the
                                    // form, so all edits below apply to the form's current,
                                    // unsaved contents.
                                    IPickReceipt udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Pf_PickAcceptance);
                                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(parentForm);

                                    // Positions the required-items cursor on the chosen row so the
                                    // direct property writes for the first substitute change that
                                    // row.
                                    udo.RequiredItems.SetCurrentLine(currentRow);
                                    foreach (var item in result.Values)
                                    {
                                        rowCount++;
                                        var substituteCode = item["SubCode"].ToString();
                                        var revisionCode = item["SubRevCode"].ToString();
                                        // A substitute is rejected when any required line already
                                        // has the same item and revision, compared
                                        // case-insensitively. A warning is shown and the loop
                                        // moves on to the next selected row.
                                        if (udo.RequiredItems.Any(p => (p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) &&
                                            p.U_RevisionCode.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase))))
                                        {
                                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                                Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode),
                                                SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                            continue;
                                        }
                                        // ReqQty is parsed with the invariant culture, so a
                                        // decimal point is read the same way whatever the user's
                                        // regional settings are.
                                        var plannedQty = Convert.ToDouble(item["ReqQty"], CultureInfo.InvariantCulture);
                                        if (rowCount == 1)
                                        {
                                            // The first selected substitute takes the place of the
                                            // base item on the current row. Every other field of
                                            // that row keeps its value.
                                            udo.RequiredItems.U_ItemCode = substituteCode;
                                            udo.RequiredItems.U_RevisionCode = revisionCode;
                                            udo.RequiredItems.U_PlannedQty = plannedQty;
                                        }
                                        else
                                        {
                                            // Every later substitute gets a new row that copies
                                            // the base row's references and dimensions, as
                                            // AddSubstituteLine does.
                                            AddSubstituteLine(udo, currentRow, substituteCode, revisionCode, plannedQty);
                                        }
                                        anySubstituteAdded = true;
                                    }

                                    // The form is written back only when something changed, so a
                                    // selection made up entirely of duplicates leaves the form and
                                    // its mode untouched.
                                    if (anySubstituteAdded)
                                    {
                                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(parentForm);
                                        // Add mode is kept as it is; any other mode becomes update
                                        // mode so the changes can be saved.
                                        if (parentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                            parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }
                            finally
                            {
                                parentForm.Freeze(false);
                                Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                            }
                            break;
                        }
                    // Unlike the CFL_Item_Code case, this never overwrites the selected row. Every
                    // accepted substitute is appended as a new line based on it.
                    case "NewSubstLine":
                        {
                            var parentForm = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                            // GetNextSelectedRow returns a 1-based matrix row. A value below 1
                            // means no row is selected, and the check below stops in that case.
                            var currentRow = (parentForm.Items.Item("preRqIMtx").Specific as SAPbouiCOM.Matrix).GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                            try
                            {
                                var result = evargs.Values;
                                if ((evargs == null) || result == null || result.Count == 0 || currentRow < 1)
                                    break;
                                parentForm.Freeze(true);

                                var anySubstituteAdded = false;
                                // Converts the 1-based matrix row to the 0-based line index used
                                // by the required-items collection, e.g. matrix row 3 becomes
                                // index 2.
                                var currentRowIndex = currentRow - 1;
                                IPickReceipt udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Pf_PickAcceptance);
                                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(parentForm);
                                udo.RequiredItems.SetCurrentLine(currentRowIndex);
                                foreach (var item in result.Values)
                                {
                                    var substituteCode = item["SubCode"].ToString();
                                    var revisionCode = item["SubRevCode"].ToString();
                                    // Uses the same duplicate rule as the CFL_Item_Code case: a
                                    // matching item code and revision, ignoring case, anywhere in
                                    // the required items.
                                    if (udo.RequiredItems.Any(p => (p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) &&
                                        p.U_RevisionCode.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase))))
                                    {
                                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                            Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode),
                                            SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                        continue;
                                    }
                                    var plannedQty = Convert.ToDouble(item["ReqQty"], CultureInfo.InvariantCulture);
                                    // Each call starts again from currentRowIndex, so all new
                                    // lines copy the same base row even after earlier lines were
                                    // appended.
                                    AddSubstituteLine(udo, currentRowIndex, substituteCode, revisionCode, plannedQty);
                                    anySubstituteAdded = true;
                                }

                                if (anySubstituteAdded)
                                {
                                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(parentForm);
                                    if (parentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                        parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                parentForm.Freeze(false);
                                Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                            }
                            break;
                        }
                    case "MOR_OPR":
                        {
                            CopyFromOperation(FormUID, evargs);
                            break;
                        }

                    // Builds pick receipt lines from the manufacturing orders picked in the
                    // dialog.
                    case "MOR_ALL":
                        {
                            SAPbouiCOM.Form parentForm = null;
                            try
                            {
                                // If the form can no longer be fetched, the selection is dropped
                                // quietly, before any try/finally is entered that would unfreeze
                                // or release it.
                                parentForm = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
                            }
                            catch
                            {
                                break;
                            }
                            try
                            {
                                parentForm.Select();
                                parentForm.Freeze(true);

                                IPickReceipt udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Pf_PickAcceptance);
                                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(parentForm);

                                ICreatePickReceiptForProductionReceiptInternal action = UdoFactoryClass.CreateAction(string.Empty, API.Core.ActionType.CreatePickReceiptForProductionReceipt);

                                // The values are cast to a SortedList keyed by row. Each row's
                                // DocEntry must be a boxed int, or the unboxing cast throws.
                                foreach (var item in (SortedList<int, Dictionary<string, object>>)evargs.Values)
                                {
                                    action.AddManufacturingOrderDocEntry((int)item.Value["DocEntry"]);
                                }

                                // The action fills the document object passed by reference with
                                // lines for every manufacturing order registered above.
                                action.DoAction(ref udo);

                                ((API.Core.UDOBean)(udo as API.Documents.PickReceipt.PickReceipt)).FillAllUserDataSource(parentForm);

                                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(parentForm);
                                // Only OK mode is switched to update mode here; add mode and any
                                // other mode stay as they are.
                                if (parentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                    parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                            }
                            finally
                            {
                                parentForm.Freeze(false);
                                Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Appends a required-item line for a substitute, reusing an empty trailing row when there
        /// is one. It copies the base row's links, warehouse, accounts, distribution codes,
        /// project, business partner and operation, then puts in the substitute item, revision and
        /// quantity.
        /// </summary>
        private void AddSubstituteLine(IPickReceipt udo, int baseItemRowIndex, string substituteItemCode, string substituteItemRevision, double plannedQty)
        {
            // The base row's values are all read before the cursor moves, since every property
            // access below reads or writes the current line.
            udo.RequiredItems.SetCurrentLine(baseItemRowIndex);
            var baseLineNo = udo.RequiredItems.U_BaseLineNo;
            var baseEntry = udo.RequiredItems.U_BaseEntry;
            var baseCode = udo.RequiredItems.U_ItemCode;
            var baseRevision = udo.RequiredItems.U_RevisionCode;
            var baseWarehouse = udo.RequiredItems.U_DstWhsCode;
            var basePlannedQty = udo.RequiredItems.U_PlannedQty;
            var baseAccCode = udo.RequiredItems.U_AccCode;
            var baseOcrCode = udo.RequiredItems.U_OcrCode;
            var baseOcrCode2 = udo.RequiredItems.U_OcrCode2;
            var baseOcrCode3 = udo.RequiredItems.U_OcrCode3;
            var baseOcrCode4 = udo.RequiredItems.U_OcrCode4;
            var baseOcrCode5 = udo.RequiredItems.U_OcrCode5;
            var baseProject = udo.RequiredItems.U_Project;
            var baseBPCode = udo.RequiredItems.U_BPCode;
            var baseOprCode = (udo.RequiredItems as API.Documents.PickReceipt.PickReceiptRequiredItems).U_OprCode;
            var baseBaseRef = udo.RequiredItems.U_BaseRef;
            var baseDocType = udo.RequiredItems.U_DocType;

            // Moves to the last line. If that line already holds data, Add creates a fresh one; an
            // empty trailing row is filled as it is.
            udo.RequiredItems.SetCurrentLine(udo.RequiredItems.Count - 1);
            if (((API.Core.ChildBeans)((API.Documents.PickReceipt.PickReceiptRequiredItems)udo.RequiredItems)).IsRowFilled())
                udo.RequiredItems.Add();

            udo.RequiredItems.U_DocType = "60";
            udo.RequiredItems.U_BaseLineNo = baseLineNo;
            udo.RequiredItems.U_BaseEntry = baseEntry;
            udo.RequiredItems.U_BaseRef = baseBaseRef;
            // The base type is a fixed value, whatever the base row's own type is; the base entry,
            // line number and reference are copied from the base row.
            udo.RequiredItems.U_BaseType = "999000001";
            udo.RequiredItems.U_DocType = baseDocType;
            udo.RequiredItems.U_ItemCode = baseCode;
            udo.RequiredItems.U_RevisionCode = baseRevision;
            udo.RequiredItems.U_DstWhsCode = baseWarehouse;
            udo.RequiredItems.U_PlannedQty = basePlannedQty;
            udo.RequiredItems.U_AccCode = baseAccCode;
            udo.RequiredItems.U_OcrCode = baseOcrCode;
            udo.RequiredItems.U_OcrCode2 = baseOcrCode2;
            udo.RequiredItems.U_OcrCode3 = baseOcrCode3;
            udo.RequiredItems.U_OcrCode4 = baseOcrCode4;
            udo.RequiredItems.U_OcrCode5 = baseOcrCode5;
            udo.RequiredItems.U_Project = baseProject;
            udo.RequiredItems.U_BPCode = baseBPCode;
            (udo.RequiredItems as API.Documents.PickReceipt.PickReceiptRequiredItems).U_OprCode = baseOprCode;
            // The base item code, revision and planned quantity copied just above are overwritten
            // here, so the new line holds the substitute's values.
            udo.RequiredItems.U_ItemCode = substituteItemCode;
            udo.RequiredItems.U_RevisionCode = substituteItemRevision;
            udo.RequiredItems.U_PlannedQty = plannedQty;
            // A further Add after filling the line moves on to a new row, so the filled row is no
            // longer the last line.
            udo.RequiredItems.Add();
        }
    }
}
