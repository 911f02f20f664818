/*
 * Handles item events on the bill of materials technology form by sending each event to a handler
 * chosen by the item's UID. Combo selections are handled in two phases: the before phase only
 * reacts to "rtgInCbx", while the after phase dispatches to one handler per combo or grid.
 * Row-header clicks keep a per-item "SR" user data source in step with the selected row and report
 * each change through SelectionChanged. Validation passes the form through a bill of materials
 * document, and resize events reach the resize helpers unless they are switched off.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Forms.Configuration;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.DI.Documents.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.Gantt.Forms;
using CylaLia.ProcessForce.API.MD.RoutingOperations;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        #region Before

        /// <summary>
        /// When "rtgInCbx" changes, SetTechInstructionsIntoUDS runs on the current form before the
        /// selection commits. The after phase for the same combo then calls
        /// RoutingsInformationsTabRoutingComboBoxChanged.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Selections that leave the value unchanged are ignored here and in the after handler.
            if (itemEvent.ItemChanged)
            {
                Form frm = itemEvent.CurrentForm;
                string itemUID = itemEvent.ItemUID;
                switch (itemUID)
                {
                    case "rtgInCbx": { SetTechInstructionsIntoUDS(itemEvent.CurrentForm); break; }

                }
            }
        }
        #endregion

        #region After
        
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                Form frm = itemEvent.CurrentForm;
                string itemUID = itemEvent.ItemUID;
                switch (itemUID)
                {
                    case "rtgOPCbx": { Routings_PropertiesForOperationTab_RoutingComboBoxChanged(frm); break; }
                    case "operOPCbx": { RoutingsPropertiesForOperationTabOperationComboBoxChanged(frm); break; }
                    case "rtgRPCbx": { RoutingsResourcePropertiesTabRoutingComboBoxChanged(frm); break; }
                    case "operRPCbx": { RoutingsResourcePropertiesTabOperationComboBoxChanged(frm); break; }
                    case "resRPCbx": { RoutingsResourcePropertiesTabResourceComboBoxChanged(frm); break; }
                    case "rtgInCbx": { RoutingsInformationsTabRoutingComboBoxChanged(frm); break; }
                    case "rtgOBCbx": { OperationBindRoutingComboBoxChanged(frm); break; }
                    case "rtgOBPCbx": { OperationBindPropertiesComboBoxChanged(frm); break; }
                    case "oprOBCbx": { OperationBindOperationComboBoxChanged(frm); break; }
                    case "OBPoprCbx": { OperationBindPropertiesTabOperationComboBoxChanged(frm); break; }
                    case "OBDirCbx": { OperationBindPropertiesTabDirectionComboBoxChanged(frm); break; }
                    case "OBItmCbx": { OperationBindPropertiesTabItemComboBoxChanged(frm); break; }
                    // On "OprRscGrd", only a change in the U_IssueType column is acted on.
                    case "OprRscGrd": { if (itemEvent.ColUID == "U_IssueType") ClearSelectedRoutingOperationBind(frm); break; }
                }


            }
        }

        /// <summary>
        /// Reads "RtgOprDS" as "&lt;first&gt;;&lt;second&gt;" and compares the two parts with
        /// U_RtgCode and U_RtgOprCode on row 0 of OprRscGrdDT. If both match, U_InTimeCalc in both
        /// selected bind grids is made editable only when no row has issue type "B". Example:
        /// "R1;10" with row 0 showing R1/10 and issue types "M","B" makes both columns read-only.
        /// </summary>
        private void ClearSelectedRoutingOperationBind(Form frm)
        {
            SAPbouiCOM.DataSource frmDataSources = frm.DataSources;
            string boundRoutingOperation = frmDataSources.UserDataSources.Item("RtgOprDS").Value.Trim();
            // An empty value leaves the grids untouched.
            if (string.IsNullOrEmpty(boundRoutingOperation))
                return;

            string[] boundRoutingOperationArray = boundRoutingOperation.Split(';');

            string productionOrderKey = boundRoutingOperationArray[0];
            var currentRoutingOperation = boundRoutingOperationArray[1].Trim();

            DataTable OprRscGrdDT = frmDataSources.DataTables.Item("OprRscGrdDT");
            var currentRouting = OprRscGrdDT.GetValue("U_RtgCode", 0);
            var currentOperation = OprRscGrdDT.GetValue("U_RtgOprCode", 0);

            if (productionOrderKey == currentRouting.ToString() && currentOperation.ToString() == currentRoutingOperation)
            {
                var rowCount = OprRscGrdDT.Rows.Count;
                var isDifferentIssueType = true;

                // The scan stops at the first "B"; one such row is enough to lock the columns.
                for (int i = 0; i < rowCount; i++)
                {
                    if (OprRscGrdDT.GetValue("U_IssueType", i).ToString() == "B")
                    {
                        isDifferentIssueType = false;
                        break;
                    }
                        
                }
                var InputGrd = frm.Items.Item("OBSelInGrd").Specific as Grid;
                var OutputGrd = frm.Items.Item("OBSelOutGr").Specific as Grid;
                InputGrd.Columns.Item("U_InTimeCalc").Editable = isDifferentIssueType;
                OutputGrd.Columns.Item("U_InTimeCalc").Editable = isDifferentIssueType;

            }
        }


        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Clicks on IsDefCol, on rows above 0, while the form is not in view mode, go to
            // RoutingIsDefaultChanged.
            if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsDefCol" && itemEvent.Row > 0 && ConnectionHolder.Application.Forms.Item(FormUID).Mode != BoFormMode.fm_VIEW_MODE)
            {
                RoutingIsDefaultChanged(itemEvent);
            }

            // The same conditions on IsRUDfCol go to RoutingIsRollUpDefaultChanged instead.
            if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsRUDfCol" && itemEvent.Row > 0 && ConnectionHolder.Application.Forms.Item(FormUID).Mode != BoFormMode.fm_VIEW_MODE)
            {
                RoutingIsRollUpDefaultChanged(itemEvent);
            }

            // Row-header clicks on these three items trigger selection tracking.
            if (((itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "rownrcol") || (itemEvent.ItemUID == "OprGrd" && itemEvent.ColUID == "RowsHeader") || (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")))
            {
                Form frm = itemEvent.CurrentForm;
                try
                {
                    // Redraw is frozen during the update; the finally block unfreezes the form
                    // even if a step throws.
                    frm.Freeze(true);
                    Matrix _grid = null;
                    SAPbouiCOM.Grid _oGrid = null;
                    // The item may be a Grid or a Matrix, so each lookup is tried separately and
                    // its errors are swallowed. The lookup that does not apply leaves its variable
                    // null.
                    try
                    {
                        _oGrid = frm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid;
                    }
                    catch { }
                    try
                    {
                        _grid = frm.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                    }
                    catch { }

                    // The last known selection is stored in a data source named after the item
                    // plus "SR", for example "OprGrdSR". An empty value counts as -1.
                    UserDataSource SelectedRowDataSource = frm.DataSources.UserDataSources.Item(itemEvent.ItemUID + "SR");
                    int selectedIndex = -1;
                    if (!string.IsNullOrEmpty(SelectedRowDataSource.Value))
                        selectedIndex = Convert.ToInt32(SelectedRowDataSource.Value);

                    int newSelectedIndex = -1;

                    // A matrix reports its first selected row searching from 0 in row order. A
                    // grid reports the first row in selection order, or -1 when none is selected.
                    if (_grid != null)
                        newSelectedIndex = _grid.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_RowOrder);
                    if (_oGrid != null)
                    {
                        if (_oGrid.Rows.SelectedRows.Count == 0)
                            newSelectedIndex = -1;
                        else
                            newSelectedIndex = _oGrid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                    }

                    // SelectionChanged runs only on a real change and gets the new index first.
                    // Example: stored "2" and clicked row 5 stores "5" and calls
                    // SelectionChanged(5, 2, ...).
                    if (selectedIndex != newSelectedIndex)
                    {
                        SelectedRowDataSource.Value = newSelectedIndex.ToString();
                        SelectionChanged(newSelectedIndex, selectedIndex, itemEvent.ItemUID, FormUID);
                    }

                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "14" is the only item handled on double-click.
            if (itemEvent.ItemUID == "14")
            {
                // Double-clicking item "14" opens the bill of materials master data form, keyed by
                // the Code on row 0 of "@DORBEFEN_OBOM".
                var dbs = ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
                FormOpener.OpenMasterDataForm("DORBEFEN_81", dbs.GetValue("Code", 0), ObjectTypes.BillOfMaterialDocument, false);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed values in items listed in ItemsToValidate are processed.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form frm = itemEvent.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    // The document is loaded from the form and immediately written back, so the
                    // form shows the document's view of the edited values.
                    var bom = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterialDocument) as CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;
                    bom.LoadFromForm(frm);
                    bom.LoadToForm(frm);
                }
                catch (Exception e)
                {
                    // Errors are shown as a short status bar message instead of propagating out of
                    // the event.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string itemUID = itemEvent.ItemUID;
            // Matches the operation bind input and output grids regardless of letter case.
            if (itemUID.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase)
                || itemUID.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase))
            {
                Grid grid = itemEvent.CurrentForm.Items.Item(itemUID).Specific as Grid;
                // A collapse level of 0 is raised to 1 after each load; any other level is kept.
                if (grid.CollapseLevel == 0)
                {
                    grid.CollapseLevel = 1;
                }
            }

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the restore helper disables this event, resizing is skipped entirely.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            Form frm = application.Forms.Item(itemEvent.FormUID);
            // The restore helper runs before the general resizer, and both act on the same form
            // object.
            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            formresizer.Resize(ref frm);
        }
        #endregion

    }
}
