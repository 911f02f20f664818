/*
 * Runs a dialog that edits how one routing operation depends on its predecessor operations, then
 * writes the result back to that operation and its parent form. Initialize copies the operation's
 * stored relation type and overlap quantity into the form's user data sources "StOp", "Rtyp",
 * "Ovld" and "OQty", sets which controls are enabled, fills the "Operations" grid and stores the
 * manager as a form resource. While the dialog is open, the starting, overloading and
 * choose-from-list handlers change the relation lines in Relations and reload the grid. Save reads
 * the form into a Settings snapshot, validates it, writes it to Operation and reloads the parent
 * form from UDO. Relations works as a cursor, so edits move its current line before writing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Framework.Attributes.Events;
using CylaLia.Core.Resources;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes.Events.Helpers;
using CylaLia.Core.UI.AutomaticEvent;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Extensions.DateTimeExtensions;
using CylaLia.ProcessForce.API.UI.Forms.CustomForms.Common.RoutingOperationRelations.Manager;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfRouting;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.RoutingOperationRelations.Manager
{
    public partial class RoutingOperationRelationManager
    {
        /// <summary>
        /// Snapshot of the dialog's choices taken by GetData; Validate rejects invalid combinations
        /// and Propagate turns the snapshot into the operation's relation fields.
        /// </summary>
        private class Settings
        {
            public bool StartingOperation { get; set; }
            /// <summary>
            /// Raw "Rtyp" code; Propagate maps "F" to Finishing and "N" or "L" to Lagging.
            /// </summary>
            public string RelationType { get; set; }
            public bool Overloading { get; set; }

            /// <summary>
            /// Overlap quantity parsed from "OQty"; Propagate stores it only for overlapping
            /// relations.
            /// </summary>
            public double OvldQTy { get; set; }

            /// <summary>
            /// Number of relation lines whose base line is this operation and which point to a real
            /// predecessor (U_POprLine above zero).
            /// </summary>
            public int Count { get; set; }

            public void Validate()
            {
                // Overloading must use type "N" and needs at least one predecessor.
                if (Overloading && RelationType != "N")
                    throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_RelationMustbeNoneWhenOverloading"));
                if (Overloading && Count <= 0)
                    throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_AtLeastOnePredacessorWhenOverloading"));
                // A plain relation with type "F" or "L" needs a predecessor, but type "N" with
                // none is allowed and later becomes Sequential.
                if (!Overloading && !StartingOperation && RelationType != "N" && Count <= 0)
                    throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_AtLeastOnePredacessorAdvancedRelation"));
            }

            public void Propagate(IBaseOperationRelation operation)
            {
                // The operation counts as related when it has a predecessor or is flagged as
                // starting.
                bool hasRelations = false;
                if (Count > 0)
                    hasRelations = true;
                if (StartingOperation)
                    hasRelations = true;

                operation.U_HasRelations = hasRelations ? YesNoType.Yes : YesNoType.No;
                // With no relations the type becomes Sequential and the overlap quantity is left
                // as it was.
                if (!hasRelations)
                {
                    operation.U_RelationType = OperationRelationType.Sequential;
                    return;
                }
                // Overloading is checked before starting, so Overlapping wins when both are set.
                if (Overloading)
                {
                    operation.U_RelationType = OperationRelationType.Overlapping;
                    operation.U_OprOverlayQty = OvldQTy;
                    return;
                }

                if (StartingOperation)
                {
                    operation.U_RelationType = OperationRelationType.Starting;
                    operation.U_OprOverlayQty = 0;
                    return;
                }
                // Example: Count 2, not starting, not overloading, code "N" gives Lagging with
                // quantity 0, and "F" gives Finishing. Any other code leaves U_RelationType
                // unchanged.
                operation.U_OprOverlayQty = 0;
                switch (RelationType)
                {
                    case "F":
                        operation.U_RelationType = OperationRelationType.Finishing;
                        break;
                    case "N":
                    case "L":
                        operation.U_RelationType = OperationRelationType.Lagging;
                        break;
                }
            }
        }

        /// <summary>
        /// Overloading is inferred from a nonzero overlap quantity in "OQty", not from the "Ovld"
        /// flag. For example, "0" gives false.
        /// </summary>
        private bool IsOverload(Form frm)
        {
            var datasources = frm.DataSources;
            var items = frm.Items;
            var OQty = datasources.UserDataSources.Item("OQty").ValueEx;
            return CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.ConvertFromUI(OQty) != 0;
        }

        /// <summary>
        /// Reads the form and the current relation lines into a new Settings; it writes nothing
        /// back.
        /// </summary>
        private Settings GetData(Form frm)
        {
            var dataSources = frm.DataSources.UserDataSources;
            var settings = new Settings
            {
                StartingOperation = dataSources.Item("StOp").Value.Trim() == "Y",
                Overloading = IsOverload(frm),
                RelationType = dataSources.Item("Rtyp").Value.Trim(),
                OvldQTy = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.ConvertFromUI(dataSources.Item("OQty").Value.Trim()),
                Count = Relations.Count(p => p.U_BaseLine == Operation.U_LineNum && p.U_POprLine > 0),
            };
            return settings;
        }

        /// <summary>
        /// Document that Save reloads into the parent form; it is also passed to the predecessor
        /// search as the manufacturing order.
        /// </summary>
        public UDOBean UDO { get; set; }

        public IBaseOperationRelation Operation { get; set; }

        /// <summary>
        /// Unique ID of this dialog, which Cancel and a successful Save close.
        /// </summary>
        public string U_FormUID { get; set; }

        /// <summary>
        /// Unique ID of the form that Save freezes, reloads and sets to update mode.
        /// </summary>
        public string ParentForm { get; set; }

        public IRoutingOperationRelationsHelper RelationHolder { get; set; }

        /// <summary>
        /// Returns false only when the user refuses to delete existing predecessors. The form stays
        /// frozen for the whole change and is unfrozen in finally, even when a step throws.
        /// </summary>
        public bool SetStartingOperation(bool value, Form frm)
        {
            var frmDataSource = frm.DataSources.UserDataSources;
            var frmItems = frm.Items;
            frm.Freeze(true);
            frm.Items.Item("HidCFLBtn").Click();
            try
            {
                if (value)
                {
                    // Turning on the starting flag removes every filled predecessor row for this
                    // operation, so the user is asked first. If the user declines, the grid stays
                    // enabled and false is returned so the caller can reset the checkbox.
                    if (Relations.Any(p => (p as ChildBeans).IsRowFilled() && p.U_BaseLine == Operation.U_LineNum))
                    {
                        if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_OperationsWillBeRemovedMessage"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                        {
                            // Positions are collected first and then deleted from the highest
                            // down, because deleting a row shifts the rows after it. For example,
                            // for rows 1 and 3, row 3 is deleted before row 1.
                            var toDel = new List<int>();
                            for (int i = 0; i < Relations.Count; i++)
                            {
                                Relations.SetCurrentLine(i);
                                if ((Relations as ChildBeans).IsRowFilled() && Relations.U_BaseLine == Operation.U_LineNum)
                                {
                                    toDel.Add(i);
                                }
                            }
                            toDel.Reverse();
                            foreach (var item in toDel)
                            {
                                Relations.DelRowAtPos(item);
                            }
                        }
                        else
                        {
                            SetItemsEnability(frm, false);
                            return false;
                        }
                    }
                    // A starting operation always uses relation type "N".
                    frmDataSource.Item("Rtyp").Value = "N";
                }
                // When value is false, the grid and the relation combobox are enabled again before
                // the lines are reloaded.
                SetItemsEnability(frm, value);
                LoadLines(frm);
                return true;
            }
            finally
            {
                frm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frmDataSource, frmItems);
            }
        }

        /// <summary>
        /// The flag works in reverse: true disables the "oprGrd" grid and the "relcbx" combobox.
        /// </summary>
        public static void SetItemsEnability(Form frm, bool value)
        {
            var items = frm.Items;
            items.Item("oprGrd").Enabled = !value;
            items.Item("relcbx").Enabled = !value;
        }

        /// <summary>
        /// Switching overloading on forces "Rtyp" to "N", the only type Validate accepts with
        /// overloading. It always returns true.
        /// </summary>
        public bool SetOverloadingOperation(bool value, Form frm)
        {
            var frmDataSource = frm.DataSources.UserDataSources;
            var frmItems = frm.Items;
            frm.Freeze(true);
            try
            {
                if (value)
                {
                    frmDataSource.Item("Rtyp").Value = "N";
                }
                frmItems.Item("HidCFLBtn").Click();
                return true;
            }
            finally
            {
                frm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frmDataSource, frmItems);
            }
        }

        /// <summary>
        /// Just exposes RelationHolder, so every method here fails if it has not been set.
        /// </summary>
        public IRoutingOperationRelationsHelper Relations
        {
            get
            {
                // The relation lines handed in: the collection reads and writes its current line.
                return RelationHolder;
            }
        }

        /// <summary>
        /// If the operation already has a standard overlay and the user keeps it, the form switches
        /// to view mode and returns before loading lines or registering this manager.
        /// </summary>
        public void Initialize(Form form)
        {
            CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "relcbx");
            var openedOverlay = !string.IsNullOrEmpty(Operation.U_OprOverlayCode) && Operation.U_OprOverlayId > 0;

            form.Items.Item("ovQty").Click();

            if (openedOverlay)
            {
                if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_RtgOperStandardOverloadDefinied"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                {
                    Operation.U_OprOverlayId = 0;
                    Operation.U_OprOverlayCode = string.Empty;
                }
                else
                {
                    form.Mode = BoFormMode.fm_VIEW_MODE;
                    return;
                }
            }

            var dataSource = form.DataSources;
            var items = form.Items;
            var frmDataSource = dataSource.UserDataSources;

            // The overlap quantity is shown before the flags are set.
            frmDataSource.Item("OQty").ValueEx = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.ConvertToUI(Operation.U_OprOverlayQty);
            if (Operation.U_HasRelations == YesNoType.Yes)
            {
                if (Operation.U_RelationType == OperationRelationType.Starting)
                {
                    frmDataSource.Item("StOp").Value = "Y";
                    frmDataSource.Item("Rtyp").Value = "N";
                    frmDataSource.Item("Ovld").Value = "N";
                    items.Item("oprGrd").Enabled = false;
                    items.Item("relcbx").Enabled = false;
                }
                else if (Operation.U_RelationType == OperationRelationType.Overlapping)
                {
                    frmDataSource.Item("StOp").Value = "N";
                    frmDataSource.Item("Rtyp").Value = "N";
                    frmDataSource.Item("Ovld").Value = "Y";
                    items.Item("relcbx").Enabled = false;
                    items.Item("stOCbx").Enabled = false;
                }
                else
                {
                    frmDataSource.Item("StOp").Value = "N";
                    // Finishing maps to "F", Sequential to "N", and any other stored type, such as
                    // Lagging, to "L".
                    frmDataSource.Item("Rtyp").Value = Operation.U_RelationType == OperationRelationType.Finishing ? "F" : Operation.U_RelationType == OperationRelationType.Sequential ? "N" : "L";
                    frmDataSource.Item("Ovld").Value = "N";
                }
            }
            else
            {
                // An operation without relations shows all flags as "N" and keeps the controls'
                // current enabled state.
                frmDataSource.Item("StOp").Value = "N";
                frmDataSource.Item("Rtyp").Value = "N";
                frmDataSource.Item("Ovld").Value = "N";
            }
            items.Item("HidCFLBtn").Click();

            items.Item("ovQty").Enabled = true;
            LoadLines(form);
            // Stores this manager under "RtgRelManager", keyed by the dialog's unique ID.
            CylaLia.Core.UI.Tools.FormDataHolder.SetResource(form.UniqueID, "RtgRelManager", this);
        }

        /// <summary>
        /// Closes the dialog without writing anything to Operation or the parent form.
        /// </summary>
        internal void Cancel()
        {
            CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(U_FormUID).Close();
        }

        /// <summary>
        /// Returns true when reading, validating or propagating failed. The dialog then stays open
        /// in update mode with the message in the status bar. After success it closes the dialog
        /// and returns false.
        /// </summary>
        internal bool Save(Form frm)
        {
            var close = false;
            var parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(ParentForm);
            parentForm.Freeze(true);
            try
            {
                var settings = GetData(frm);
                settings.Validate();
                settings.Propagate(Operation);
                UDO.LoadToForm(parentForm);
                // A bill of materials technology parent also refreshes its selected routing after
                // reloading.
                if (parentForm.TypeEx == "DORBEFEN_OBOMTech")
                {
                    BillOfMaterialsTechnologyEventHandler.RefreshSelectedRouting(parentForm, false);
                }
            }
            catch (Exception exc)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short,
                                                BoStatusBarMessageType.smt_Warning);
                close = true;
                frm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                // Runs in finally, so the parent is switched from OK to update mode even when Save
                // failed.
                if (parentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    parentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                parentForm.Freeze(false);
            }

            if (!close)
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(U_FormUID).Close();
            return close;
        }

        /// <summary>
        /// evargs.Row selects a row of the "Operations" table, and its U_LineNum is matched against
        /// the relation lines to choose where the cursor starts.
        /// </summary>
        internal void ChoseFromListAfter(string FormUID, CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            var mainForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
            var addOrderTable = mainForm.DataSources.DataTables.Item("Operations");

            var U_LineNm = addOrderTable.GetValue("U_LineNum", evargs.Row);

            var settings = GetData(mainForm);
            var currRoute = Relations.FirstOrDefault(p => p.U_LineNum == U_LineNm);

            // With no match, the cursor moves to position Count, and a new line is added only when
            // that position is already filled.
            if (currRoute == null)
            {
                Relations.SetCurrentLine(Relations.Count);
                if ((Relations as ChildBeans).IsRowFilled())
                {
                    Relations.Add();
                }
            }
            else
            {
                var cPos = (currRoute as ChildBeans).CurrentPos;
                Relations.SetCurrentLine(cPos);
            }

            bool hasItems = false;
            // Each selected value fills the current line and then calls Add, so the next value is
            // written into a new line. Bill of materials relations also copy the operation code,
            // name and phantom fields.
            foreach (var item in evargs.Values)
            {
                Relations.U_BaseLine = Operation.U_LineNum;
                Relations.U_POprLine = (int)item.Value["U_LineNum"];
                if (Relations is IBillOfMaterialRoutingOperationRelations)
                {
                    (Relations as BillOfMaterialRoutingOperationRelations).OprCode = (string)item.Value["U_OprCode"];
                    (Relations as BillOfMaterialRoutingOperationRelations).OprName = (string)item.Value["OprName"];
                    (Relations as IBillOfMaterialRoutingOperationRelations).U_PhantomItemCode = (string)item.Value["PhantomItemCode"];
                    (Relations as IBillOfMaterialRoutingOperationRelations).U_PhantomOprCode = (string)item.Value["PhantomOprCode"];
                }
                hasItems = true;
                Relations.Add();
            }
            LoadLines(mainForm);

            // settings was read before the lines were added. So when the form still had "N", no
            // overlap and new predecessors were chosen, the shown type changes to "L", which
            // Propagate also maps to Lagging.
            if (hasItems && settings.RelationType == "N" && !IsOverload(mainForm))
            {
                mainForm.DataSources.UserDataSources.Item("Rtyp").Value = "L";
            }
        }

        internal List<CylaLia.ProcessForce.Scheduling.Task.IOperationTask> GetAvailbleOperations()
        {
            var availblePredacessors = ((CylaLia.ProcessForce.Scheduling.ScheduleManager.IPathRetriver)new CylaLia.ProcessForce.Scheduling.ScheduleManager.PathRetriver()).GetPossiblePredacessors(UDO as CylaLia.ProcessForce.Scheduling.Task.IManufacturingOrderTask, this.Operation as CylaLia.ProcessForce.Scheduling.Task.IOperationTask);

            foreach (var relOpr in Relations.Where(p => p.U_BaseLine == Operation.U_LineNum))
            {
                if (relOpr.U_POprLine != 0)
                {
                    var availblePredacessor = availblePredacessors.FirstOrDefault(p => (p as IUDOChildBean).U_LineNum == relOpr.U_POprLine);
                    if (availblePredacessor != null && (!(relOpr is IBillOfMaterialRoutingOperationRelations) || string.IsNullOrEmpty((relOpr as IBillOfMaterialRoutingOperationRelations).U_PhantomItemCode)))
                    {
                        availblePredacessors.Remove(availblePredacessor);
                    }
                }
            }

            return availblePredacessors;
        }

        internal void LoadLines(Form frm)
        {
            // Fills the lines for this operation first, then copies only the lines whose base is
            // this operation into the grid table.
            Relations.FillLinesForOperation(Operation.U_LineNum);
            var rels = Relations.Where(p => p.U_BaseLine == Operation.U_LineNum).ToArray();
            // With no matching lines, the "Operations" table is not touched and keeps its earlier
            // rows.
            if (rels.Any())
            {
                (frm).DataSources.DataTables.Item("Operations").CopyToDataTable(rels);
            }
        }
    }
}
