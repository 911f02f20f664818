/*
 * Applies the results of data-selection dialogs to the pick order form, choosing the handling by
 * the selection type. Each handled case builds an empty pick order document and calls LoadFromForm
 * so that edits start from what the form shows. It then sets a revision, adds substitute lines, or
 * lets an action build lines from manufacturing or maintenance orders. Last, it writes the
 * document back with LoadToForm and releases the form COM object. The order-based cases also call
 * FillAllUserDataSource and UpdateSeries before LoadToForm, and the substitute cases freeze the
 * form while they change it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Queries.Query;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Dispatches on evargs.Type, and a type with no matching case leaves the form untouched.
        /// The values are read as records keyed by field name, and a record reached through .Value
        /// is indexed the same way.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            switch (evargs.Type)
            {
                case "CFL_Rev_Code":
                    {
                        // The document is created empty and only gets data from LoadFromForm, so
                        // it must be loaded before any line is changed.
                        var pickOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
                        var form = ConnectionHolder.Application.Forms.Item(FormUID);
                        if (pickOrder is API.Core.UIUDOBean uiUdoBean)
                            uiUdoBean.LoadFromForm(form);
                        pickOrder.RequiredItems.SetCurrentLine(evargs.Row - 1);
                        // With an empty selection nothing is written back, but the form is still
                        // released below.
                        if (evargs.Values.Count > 0)
                        {
                            // Moving from OK to update mode marks the form as changed; add and
                            // update modes are kept as they are.
                            if (form.Mode==BoFormMode.fm_OK_MODE)
                                form.Mode=BoFormMode.fm_UPDATE_MODE;
                            // Only the first selected record is used, even when several are
                            // returned.
                            var value = evargs.Values.First();
                            string revisionCode = value.Value["U_Code"].ToString();
                            pickOrder.RequiredItems.U_Revision = revisionCode;
                            // Writes the whole document back, including the revision just set on
                            // the current line.
                            if (pickOrder is API.Core.UIUDOBean uiUdoBean1)
                                uiUdoBean1.LoadToForm(form);
                        }
                        Memory.ReleaseComObject(form);
                        break;
                    }
                // Builds pick order lines from the selected manufacturing order lines.
                case "MORItm":
                    {
                        var action = Factory.UdoFactoryClass.CreateAction(string.Empty, ActionType.DORBEFEN_ACTION_PICKORDER_PRODUCTION_ISSUE) as API.Actions.CreatePickOrderForProductionIssue.ICreatePickOrderForProductionIssueInternal;
                        var pickOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
                        var form = ConnectionHolder.Application.Forms.Item(FormUID);
                            
                        if (pickOrder is API.Core.UIUDOBean uiUdoBean)
                            uiUdoBean.LoadFromForm(form);

                        // Groups line numbers by order DocEntry, for example rows (10,1), (10,3),
                        // (12,0) give {10:[1,3], 12:[0]}.
                        var gather = new Dictionary<int, List<int>>();

                        foreach (var kp in evargs.Values)
                        {
                            // The explicit casts only succeed if the record holds boxed int values
                            // for DocEntry and U_LineNum.
                            int moDe = (int)kp.Value["DocEntry"];
                            if (!gather.ContainsKey(moDe))
                            {
                                gather.Add(moDe, new List<int>());
                                // Called only on the first occurrence of a DocEntry, so each order
                                // is registered with the action once.
                                action.AddMORDocEntry(moDe);
                            }

                            gather[moDe].Add((int)kp.Value["U_LineNum"]);
                        }
                        // The document is passed by ref, so the lines below work on whatever
                        // instance DoAction leaves in pickOrder.
                        action.DoAction(ref pickOrder, gather);
                        (pickOrder as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(form);
                        // UpdateSeries, a member of this partial class, gets the filled document
                        // and the form before the document is written back.
                        UpdateSeries(pickOrder,form);
                        if (pickOrder is API.Core.UIUDOBean uiUdoBean1)
                            uiUdoBean1.LoadToForm(form);
                        Memory.ReleaseComObject(form);
                        break;
                    }
                // Applies substitutes chosen for the line index stored in SubstituteRowNo for this
                // form.
                case "CFL_Item_Code":
                {
                        var form = ConnectionHolder.Application.Forms.Item(FormUID);
                        try
                        {
                            // Without a stored index, or with an empty selection or a null first
                            // record, nothing changes, but the finally block still unfreezes and
                            // releases the form.
                            if (SubstituteRowNo.ContainsKey(FormUID) && evargs.Values.Count > 0 && evargs.Values.Values.FirstOrDefault()!=null)
                            {
                                // Freezing happens inside the try so that the finally block always
                                // unfreezes.
                                form.Freeze(true);
                                bool lineModified = false;
                                int iterNumber = 0;
                                // The stored value goes straight to SetCurrentLine, so it is a
                                // 0-based line index and not a matrix row.
                                int insertPositon = SubstituteRowNo[FormUID];
                                var pickOrder = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
                                if (pickOrder is API.Core.UIUDOBean uiUdoBean)
                                    uiUdoBean.LoadFromForm(form);
                                pickOrder.RequiredItems.SetCurrentLine(insertPositon);
                                var values = evargs.Values;
                                foreach (var value in values.Values)
                                {
                                    // Counts every record, skipped duplicates included. So if the
                                    // first record is a duplicate, the current line is not
                                    // replaced and later records are added as new lines.
                                    iterNumber++;
                                    string substituteCode = value["SubCode"].ToString();
                                    string revisionCode = value["SubRevCode"].ToString();
                                    // A substitute whose item code and revision both match an
                                    // existing line, ignoring case, is skipped with a status bar
                                    // warning.
                                    if (pickOrder.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) && p.U_Revision.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                        continue;
                                    }

                                    // Parses with the invariant culture, so "2.5" reads as 2.5
                                    // whatever the user's locale is.
                                    double reqQty = Convert.ToDouble(value["ReqQty"], System.Globalization.CultureInfo.InvariantCulture);
                                    // The first record replaces item, revision and planned
                                    // quantity on the current line, and each later record is added
                                    // through AddSubstituteLine at the same position.
                                    if (iterNumber == 1)
                                    {
                                        pickOrder.RequiredItems.U_ItemCode = substituteCode;
                                        pickOrder.RequiredItems.U_Revision = revisionCode;
                                        pickOrder.RequiredItems.U_PlannedQty = reqQty;
                                    }
                                    else
                                    {
                                        AddSubstituteLine(pickOrder, insertPositon, substituteCode, revisionCode, reqQty);
                                    }
                                    lineModified = true;
                                }
                                // Writes back and changes the mode only when at least one record
                                // was applied; add mode is kept, any other mode becomes update.
                                if (lineModified)
                                {
                                    if (pickOrder is API.Core.UIUDOBean uiUdoBean1)
                                        uiUdoBean1.LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(form);
                        }
                        break;
                }
                // Adds each non-duplicate substitute as a new line at the selected matrix row,
                // without replacing the selected line.
                case "NewSubstLine":
                    {
                        var form = ConnectionHolder.Application.Forms.Item(FormUID);
                        // Takes the first selected row of the required items matrix, which is
                        // 1-based; when no row is selected the guard below skips all changes.
                        int selectedRow = (form.Items.Item("porRqIMtx").Specific as SAPbouiCOM.Matrix).GetNextSelectedRow();

                        try
                        {

                            if (evargs != null && evargs.Values != null && evargs.Values.Count > 0 && selectedRow >= 1)
                            {
                                form.Freeze(true);
                                bool lineModified = false;
                                int insertPositon = selectedRow - 1;
                                var pickOrder = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
                                if (pickOrder is API.Core.UIUDOBean uiUdoBean)
                                    uiUdoBean.LoadFromForm(form);
                                pickOrder.RequiredItems.SetCurrentLine(insertPositon);
                                var values = evargs.Values;
                                foreach (var value in values.Values)
                                {
                                    string substituteCode = value["SubCode"].ToString();
                                    string revisionCode = value["SubRevCode"].ToString();
                                    if (pickOrder.RequiredItems.Any(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) && p.U_Revision.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrder_SubstituteCanNotBeAddedWarning", substituteCode, revisionCode), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                        continue;
                                    }

                                    double reqQty = Convert.ToDouble(value["ReqQty"], System.Globalization.CultureInfo.InvariantCulture);
                                    // Unlike CFL_Item_Code, every applied record goes through
                                    // AddSubstituteLine, including the first.
                                    AddSubstituteLine(pickOrder, insertPositon, substituteCode, revisionCode, reqQty);
                                    lineModified = true;
                                }
                                // Same rule as above: write back only on change, and leave add
                                // mode untouched.
                                if (lineModified)
                                {
                                    if (pickOrder is API.Core.UIUDOBean uiUdoBean1)
                                        uiUdoBean1.LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                            Memory.ReleaseComObject(form);
                        }
                        break;
                    }

                // Turns selected manufacturing order operation lines into the issue item lines
                // that belong to those operations.
                case "MOROpr":
                    {
                        var action = Factory.UdoFactoryClass.CreateAction(string.Empty, ActionType.DORBEFEN_ACTION_PICKORDER_PRODUCTION_ISSUE) as API.Actions.CreatePickOrderForProductionIssue.ICreatePickOrderForProductionIssueInternal;
                        var pickOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
                        var form = ConnectionHolder.Application.Forms.Item(FormUID);
                        if (pickOrder is API.Core.UIUDOBean uiUdoBean)
                            uiUdoBean.LoadFromForm(form);
                        // Groups operation line numbers by DocEntry, as in MORItm, but orders are
                        // registered with the action only after the query below finds issue items.
                        var gather = new Dictionary<int, List<int>>();

                        foreach (var kp in evargs.Values)
                        {
                            int moDe = (int)kp.Value["DocEntry"];
                            if (!gather.ContainsKey(moDe))
                            {
                                gather.Add(moDe, new List<int>());
                            }

                            gather[moDe].Add((int)kp.Value["U_LineNum"]);
                        }
                        // Maps DocEntry to issue item line numbers. An order whose query returns
                        // no records is left out of this map and is not registered with the
                        // action.
                        var dic = new Dictionary<int, List<int>>();
                        foreach (var kp in gather)
                        {
                            // Runs one query per order with that order's operation line numbers.
                            var query = PickAndPackQueries.GetIssueItemsFromOperations("", kp.Key, kp.Value);
                            try
                            {
                                if (query.RecordCount == 0)
                                    continue;
                                var issueItemLines = new List<int>();
                                dic.Add(kp.Key, issueItemLines);
                                action.AddMORDocEntry(kp.Key);

                                // Reads U_LineNum from each record, moving forward with MoveNext,
                                // so three records give three line numbers in query order.
                                for (int i = 0; i < query.RecordCount; i++)
                                {
                                    issueItemLines.Add(query.Fields.Item("U_LineNum").Value);
                                    query.MoveNext();
                                }
                            }
                            finally
                            {
                                // Runs on the continue path too, so an empty query is also
                                // disposed.
                                if (query != null)
                                    ((IDisposable)query).Dispose();
                            }
                        }
                        // The action gets the issue item map, not the operation line map built in
                        // gather.
                        action.DoAction(ref pickOrder, dic);
                        (pickOrder as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(form);
                        UpdateSeries(pickOrder, form);
                        if (pickOrder is API.Core.UIUDOBean uiUdoBean1)
                            uiUdoBean1.LoadToForm(form);
                        Memory.ReleaseComObject(form);
                        break;
                    }

                // Builds lines from selected maintenance order lines with the maintenance issue
                // action, following the same steps as MORItm.
                case "PMMOMat":
                    {
                        var action = Factory.UdoFactoryClass.CreateAction(string.Empty, ActionType.DORBEFEN_ACTION_PICKORDER_PM_ISSUE) as API.Actions.CreatePickOrderForMaintenanceIssue.ICreatePickOrderForMaintenanceIssue;
                        var pickOrder = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as API.Documents.PickOrder.IPickOrder;
                        var form = ConnectionHolder.Application.Forms.Item(FormUID);
                        if (pickOrder is API.Core.UIUDOBean uiUdoBean)
                            uiUdoBean.LoadFromForm(form);
                        var gather = new Dictionary<int, List<int>>();

                        foreach (var kp in evargs.Values)
                        {
                            int moDe = (int)kp.Value["DocEntry"];

                            if (!gather.ContainsKey(moDe))
                            {
                                gather.Add(moDe, new List<int>());
                                // Registers each distinct maintenance order once, when its
                                // DocEntry is first seen.
                                action.AddMaintenanceOrderDocEntry(moDe);
                            }

                            gather[moDe].Add((int)kp.Value["U_LineNum"]);
                        }
                        // As above, pickOrder may be replaced by the action before it is filled
                        // and written back.
                        action.DoAction(ref pickOrder, gather);
                        (pickOrder as API.Documents.PickOrder.PickOrder).FillAllUserDataSource(form);
                        UpdateSeries(pickOrder, form);
                        if (pickOrder is API.Core.UIUDOBean uiUdoBean1)
                            uiUdoBean1.LoadToForm(form);
                        Memory.ReleaseComObject(form);
                        break;
                    }
            }
        }


    }
}
