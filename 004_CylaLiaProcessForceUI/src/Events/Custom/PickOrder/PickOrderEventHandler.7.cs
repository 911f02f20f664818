/*
 * Applies choose-from-list selections to an open pick order form, with one branch for each
 * selector type. Each branch loads a pick order document object from the form's current data and
 * changes it using the selected rows. It then writes the object back to the form and releases the
 * form COM object. A revision pick sets the revision on one required-item line. Production and
 * maintenance picks group the chosen rows by document entry and pass them to a create-pick-order
 * action. Substitute picks replace or add required-item lines, and skip any item and revision pair
 * the document already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database.SettingSessions;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Actions.CreatePickOrderForProductionIssue;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.MaintenanceOrder;
using CylaLia.ProcessForce.API.Actions.CreatePickOrderForMaintenanceIssue;
using System.Globalization;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// evargs.Type selects the branch. evargs.Values holds the selected rows, and each row is
        /// read as a map from column name to value.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            switch (evargs.Type)
            {
                #region MOR
                case "CFL_Rev_Code":
                    {
                        IPickOrder pickOrder = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder) as IPickOrder;
                        var form = ConnectionHolder.Application.Forms.Item(FormUID); ;
                        (pickOrder as UIUDOBean).LoadFromForm(form);
                        // The event's row number is moved down by one to get the line index, so
                        // row 3 selects line index 2. The revision is later written to that line.
                        pickOrder.RequiredItems.SetCurrentLine(evargs.Row - 1);
                        // An empty selection leaves both the document and the form unchanged.
                        if (evargs.Values.Count == 0)
                            break;
                        // The form moves from OK mode to update mode so the edit counts as a
                        // pending change. Add mode is left as it is.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        // Only the first selected row is used, even when several are returned.
                        var firstValue = evargs.Values.First();
                        string revisionCode = firstValue.Value["U_Code"].ToString();
                        pickOrder.RequiredItems.U_Revision = revisionCode;
                        (pickOrder as UIUDOBean).LoadToForm(form);
                        Memory.ReleaseComObject(form);
                        break;
                    }
                #endregion
                #region PRODUCTION
                case "MORItm":
                    {
                        // The action collects the selected production documents and builds the
                        // pick order lines from them.
                        ICreatePickOrderForProductionIssueInternal action = UdoFactoryClass.CreateAction("", CylaLia.ProcessForce.API.Core.ActionType.CreatePickOrderForProductionIssue);
                        IPickOrder pickOrder = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder) as IPickOrder;
                        var form = ConnectionHolder.Application.Forms.Item(FormUID); ;
                        (pickOrder as UIUDOBean).LoadFromForm(form);

                        // Selected rows are grouped by document entry, and each entry is
                        // registered with the action only once. Rows (10,1), (10,2) and (12,1)
                        // become {10:[1,2], 12:[1]}, with AddMORDocEntry called for 10 and then
                        // 12.
                        Dictionary<int, List<int>> morWithLines = new Dictionary<int, List<int>>();
                        foreach (var rows in evargs.Values)
                        {
                            int morDocentry = (int)rows.Value["DocEntry"];
                            if (morWithLines.ContainsKey(morDocentry) == false)
                            {
                                morWithLines.Add(morDocentry, new List<int>());
                                action.AddMORDocEntry(morDocentry);
                            }
                            morWithLines[morDocentry].Add((int)rows.Value["U_LineNum"]);
                        }

                        // Production issue type is used here. The MOROpr branch uses the employee
                        // type with the same action.
                        action.IssueType = IssueBy.Production;
                        // DoAction fills the pick order passed by reference from the registered
                        // entries and their line numbers.
                        action.DoAction(ref pickOrder, morWithLines);
                        (pickOrder as CylaLia.ProcessForce.API.Documents.PickOrder.PickOrder).FillAllUserDataSource(form);
                        UpdateSeries(pickOrder, form);
                        (pickOrder as UIUDOBean).LoadToForm(form);
                        Memory.ReleaseComObject(form);
                        break;
                    }
                case "MOROpr":
                    {
                        ICreatePickOrderForProductionIssueInternal action = UdoFactoryClass.CreateAction("", CylaLia.ProcessForce.API.Core.ActionType.CreatePickOrderForProductionIssue);
                        IPickOrder pickOrder = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder) as IPickOrder;
                        var form = ConnectionHolder.Application.Forms.Item(FormUID); ;
                        (pickOrder as UIUDOBean).LoadFromForm(form);

                        // The first pass groups line numbers by document entry, but it does not
                        // register entries with the action.
                        Dictionary<int, List<int>> morWithOpr = new Dictionary<int, List<int>>();
                        foreach (var rows in evargs.Values)
                        {
                            int morDocentry = (int)rows.Value["DocEntry"];
                            if (morWithOpr.ContainsKey(morDocentry) == false)
                            {
                                morWithOpr.Add(morDocentry, new List<int>());
                            }
                            morWithOpr[morDocentry].Add((int)rows.Value["U_LineNum"]);
                        }
                        // The second pass copies only groups that have lines into the map sent to
                        // the action, and registers each copied entry with AddMORDocEntry.
                        Dictionary<int, List<int>> morWithLines = new Dictionary<int, List<int>>();
                        foreach (var item in morWithOpr)
                        {
                            if (item.Value.Count != 0)
                            {
                                List<int> lines = new List<int>();
                                morWithLines.Add(item.Key, lines);
                                action.AddMORDocEntry(item.Key);

                                lines.AddRange(item.Value);
                            }
                        }
                        // Employee issue type is used, while the same action is used as in the
                        // MORItm branch.
                        action.IssueType = IssueBy.Employee;
                        action.DoAction(ref pickOrder, morWithLines);
                        (pickOrder as CylaLia.ProcessForce.API.Documents.PickOrder.PickOrder).FillAllUserDataSource(form);
                        UpdateSeries(pickOrder, form);
                        (pickOrder as UIUDOBean).LoadToForm(form);
                        Memory.ReleaseComObject(form);
                        break;
                    }
                // This branch works like MORItm but uses the maintenance action and registers
                // maintenance order entries. It sets no issue type.
                case "PMMOMat":
                    {
                        ICreatePickOrderForMaintenanceIssue action = UdoFactoryClass.CreateAction("", CylaLia.ProcessForce.API.Core.ActionType.CreatePickOrderForMaintenanceIssue);
                        IPickOrder pickOrder = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.PickOrder) as IPickOrder;
                        var form = ConnectionHolder.Application.Forms.Item(FormUID); ;
                        (pickOrder as UIUDOBean).LoadFromForm(form);

                        Dictionary<int, List<int>> pmoWithLines = new Dictionary<int, List<int>>();
                        foreach (var rows in evargs.Values)
                        {
                            int morDocentry = (int)rows.Value["DocEntry"];
                            if (pmoWithLines.ContainsKey(morDocentry) == false)
                            {
                                pmoWithLines.Add(morDocentry, new List<int>());
                                action.AddMaintenanceOrderDocEntry(morDocentry);
                            }
                            pmoWithLines[morDocentry].Add((int)rows.Value["U_LineNum"]);
                        }

                        action.DoAction(ref pickOrder, pmoWithLines);
                        (pickOrder as CylaLia.ProcessForce.API.Documents.PickOrder.PickOrder).FillAllUserDataSource(form);
                        UpdateSeries(pickOrder, form);
                        (pickOrder as UIUDOBean).LoadToForm(form);
                        Memory.ReleaseComObject(form);
                        break;
                    }
                #endregion
                // Substitutes replace the required-item line stored for this form in
                // SubstituteRowNo, and any extra substitutes are added as new lines.
                case "CFL_Item_Code":
                    {
                        var form = ConnectionHolder.Application.Forms.Item(FormUID);
                        try
                        {
                            // Leaving the case here still runs the finally block, which unfreezes
                            // and releases the form. The exit happens when the form has no stored
                            // row, the selection is empty, or its first row is null.
                            if (!SubstituteRowNo.ContainsKey(FormUID)
                                || evargs.Values.Count == 0
                                || evargs.Values.Values.FirstOrDefault() == null)
                                break;

                            var selectedRows = evargs.Values;

                            // Freezing the form stops it redrawing while several lines are
                            // changed. The finally block always unfreezes it.
                            form.Freeze(true);

                            bool isDataChanged = false;
                            int selectedRow = 0;
                            // The stored row is used both as the current line to overwrite and as
                            // the position passed to AddSubstituteLine for extra lines.
                            int nextRow = SubstituteRowNo[FormUID];
                            IPickOrder pickOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
                            (pickOrder as UIUDOBean).LoadFromForm(form);
                            pickOrder.RequiredItems.SetCurrentLine(nextRow);
                            foreach (Dictionary<string, object> cflRow in selectedRows.Values)
                            {
                                // The counter also counts rows skipped as duplicates. If the first
                                // row is a duplicate and the second is new, the second is added as
                                // a new line and the current line is kept.
                                selectedRow++;

                                string substituteCode = cflRow["SubCode"].ToString();
                                string revisionCode = cflRow["SubRevCode"].ToString();

                                // The check covers every required item, the current line included,
                                // and ignores case. Adding the same item and revision twice only
                                // shows a warning.
                                if (pickOrder.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase)
                                                                && p.U_Revision.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                    continue;
                                }

                                // ReqQty is converted with the invariant culture, so the result
                                // does not depend on the user's regional number format.
                                double substiuteRequiredQty = Convert.ToDouble(cflRow["ReqQty"], CultureInfo.InvariantCulture);
                                if (selectedRow == 1)
                                {
                                    // Only the first counted row overwrites the current line's
                                    // item, revision and planned quantity.
                                    pickOrder.RequiredItems.U_ItemCode = substituteCode;
                                    pickOrder.RequiredItems.U_Revision = revisionCode;
                                    pickOrder.RequiredItems.U_PlannedQty = substiuteRequiredQty;
                                }
                                else
                                {
                                    AddSubstituteLine(pickOrder, nextRow, substituteCode, revisionCode, substiuteRequiredQty);
                                }

                                isDataChanged = true;
                            }

                            // The form is rewritten and its mode changed only if at least one
                            // substitute was applied.
                            if (isDataChanged)
                            {
                                (pickOrder as UIUDOBean).LoadToForm(form);

                                // A new document stays in add mode. Any other mode becomes update
                                // mode so the change has to be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            // These steps run on every exit path, including the early break and
                            // exceptions thrown inside the try block.
                            form.Freeze(false);
                            Memory.ReleaseComObject(form);
                        }
                    }
                    break;
                // Each selected substitute is added as a new line near the row currently selected
                // in the required-items matrix. No existing line is overwritten.
                case "NewSubstLine":
                    {
                        var form = ConnectionHolder.Application.Forms.Item(FormUID);
                        // The selected matrix row is read before the try block. Values below 1 are
                        // treated as no usable selection by the check that follows.
                        int rowNumber = (form.Items.Item("porRqIMtx").Specific as SAPbouiCOM.Matrix).GetNextSelectedRow();
                        try
                        {
                            if (evargs == null
                                || evargs.Values == null
                                || evargs.Values.Count == 0
                                || rowNumber < 1)
                                break;

                            var selectedRows = evargs.Values;

                            form.Freeze(true);

                            bool isDataChanged = false;

                            // Matrix rows count from 1 and document lines from 0, so matrix row 4
                            // becomes line index 3.
                            int nextRow = rowNumber - 1;
                            IPickOrder pickOrder = UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder);
                            (pickOrder as UIUDOBean).LoadFromForm(form);
                            pickOrder.RequiredItems.SetCurrentLine(nextRow);

                            // Unlike CFL_Item_Code, every row that is not a duplicate is added
                            // through AddSubstituteLine.
                            foreach (Dictionary<string, object> cflRow in selectedRows.Values)
                            {
                                string substituteCode = cflRow["SubCode"].ToString();
                                string revisionCode = cflRow["SubRevCode"].ToString();

                                if (pickOrder.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase)
                                                                && p.U_Revision.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                    continue;
                                }

                                double substiuteRequiredQty = Convert.ToDouble(cflRow["ReqQty"], CultureInfo.InvariantCulture);

                                AddSubstituteLine(pickOrder, nextRow, substituteCode, revisionCode, substiuteRequiredQty);

                                isDataChanged = true;
                            }

                            // As in CFL_Item_Code, the form is written back only if something
                            // changed. Add mode is kept, and any other mode becomes update mode.
                            if (isDataChanged)
                            {
                                (pickOrder as UIUDOBean).LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(form);
                        }

                    }

                    break;
            }

        }
    }
}
