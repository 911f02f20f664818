/*
 * Routes SAP Business One item events on the bill-of-materials technology form to handler methods
 * of this partial class. After a combo box change, the combo's item ID picks which routing,
 * operation, resource or operation-bind handler refreshes the form. Clicks on the routing default
 * columns are passed on except in view mode. Clicks on row headers of three grids or matrices are
 * tracked in a per-control user data source, so SelectionChanged fires only when the selected row
 * really changes.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Acts only when ItemChanged is set; an item ID that no case lists does nothing.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged == true)
            {
                Form aForm = itemEvent.CurrentForm;
                switch (itemEvent.ItemUID)
                {
                    case "rtgOPCbx":
                        Routings_PropertiesForOperationTab_RoutingComboBoxChanged(aForm);
                        break;
                    case "operOPCbx":
                        RoutingsPropertiesForOperationTabOperationComboBoxChanged(aForm);
                        break;
                    case "rtgRPCbx":
                        RoutingsResourcePropertiesTabRoutingComboBoxChanged(aForm);
                        break;
                    case "operRPCbx":
                        RoutingsResourcePropertiesTabOperationComboBoxChanged(aForm);
                        break;
                    case "resRPCbx":
                        RoutingsResourcePropertiesTabResourceComboBoxChanged(aForm);
                        break;
                    case "rtgInCbx":
                        RoutingsInformationsTabRoutingComboBoxChanged(aForm);
                        break;
                    case "rtgOBCbx":
                        OperationBindRoutingComboBoxChanged(aForm);
                        break;
                    case "rtgOBPCbx":
                        OperationBindPropertiesComboBoxChanged(aForm);
                        break;
                    case "oprOBCbx":
                        OperationBindOperationComboBoxChanged(aForm);
                        break;
                    case "OBPoprCbx":
                        OperationBindPropertiesTabOperationComboBoxChanged(aForm);
                        break;
                    case "OBDirCbx":
                        OperationBindPropertiesTabDirectionComboBoxChanged(aForm);
                        break;
                    case "OBItmCbx":
                        OperationBindPropertiesTabItemComboBoxChanged(aForm);
                        break;
                }
                object OBSelInGrid = aForm.Items.Item("OBSelInGrd").Specific;
            }
        }

        /// <summary>
        /// Runs in the before-phase of the selection, so SetTechInstructionsIntoUDS sees the form
        /// before the newly chosen routing takes effect.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemChanged == true)
            {
                Form aForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "rtgInCbx")
                {
                    SetTechInstructionsIntoUDS(itemEvent.CurrentForm);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
                // Row must be above zero and the form, looked up again by FormUID, must not be in
                // view mode for either default flag to be handled.
                if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsDefCol" && itemEvent.Row > 0 && ConnectionHolder.Application.Forms.Item(FormUID).Mode != BoFormMode.fm_VIEW_MODE)
                {
                    RoutingIsDefaultChanged(itemEvent);
                }
                if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "IsRUDfCol" && itemEvent.Row > 0 && ConnectionHolder.Application.Forms.Item(FormUID).Mode != BoFormMode.fm_VIEW_MODE)
                {
                    RoutingIsRollUpDefaultChanged(itemEvent);
                }
            // Since && binds tighter than ||, this matches any one of three cases: the Routings
            // row-number column, or the RowsHeader column of OprGrd or OBOpGrd.
            if (itemEvent.ItemUID == "Routings" && itemEvent.ColUID == "rownrcol" || itemEvent.ItemUID == "OprGrd" && itemEvent.ColUID == "RowsHeader" || itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                Form aForm = itemEvent.CurrentForm;
                #region Grid Row Selection
                try
                {
                    // Freezing stops the form from redrawing while the selection is read and
                    // handlers run; the finally block always unfreezes it.
                    aForm.Freeze(true);
                    Matrix mtx = null;
                    Grid grd = null;

                    // The control may be a Grid or a Matrix; whichever lookup does not give that
                    // type leaves its variable null, and any exception is swallowed.
                    try
                    {
                        grd = aForm.Items.Item(itemEvent.ItemUID).Specific as Grid;
                    }
                    catch
                    {
                    }

                    try
                    {
                        mtx = aForm.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                    }
                    catch
                    {
                    }

                    // The last selected row is kept as text in a user data source named after the
                    // item plus "SR", such as "RoutingsSR" for Routings.
                    UserDataSource ds =  aForm.DataSources.UserDataSources.Item(itemEvent.ItemUID+"SR");

                    // An empty stored value means no earlier selection and is treated as row -1.
                    int previousSelectedRow=-1;
                    if (!string.IsNullOrEmpty(ds.Value))
                    {
                        previousSelectedRow = Convert.ToInt32(ds.Value);
                    }

                    int selectedRow = -1;
                    if (mtx != null)
                    {
                        selectedRow =mtx.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
                    }

                    if (grd != null)
                    {
                        // With no selected grid rows the selection is -1, the same value as the
                        // empty-store case.
                        if (grd.Rows.SelectedRows.Count == 0)
                        {
                            selectedRow = -1;
                        }
                        else
                        {
                            selectedRow = grd.Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder);
                        }
                    }

                    // With "3" stored, clicking row 3 again does nothing; clicking row 5 stores
                    // "5" and calls SelectionChanged(5, 3, ...).
                    if (previousSelectedRow != selectedRow)
                    {
                        ds.Value = selectedRow.ToString();

                        SelectionChanged(selectedRow, previousSelectedRow, itemEvent.ItemUID, FormUID);
                    }
                }
                finally
                {
                    aForm.Freeze(false);
                }
                #endregion
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Double-clicking item "14" opens the operation bind master data form for the Code
            // read from row 0 of the @DORBEFEN_OBOM data source.
            if (itemEvent.ItemUID == "14")
            {
                DBDataSource dbds = ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
                FormOpener.OpenMasterDataForm("DORBEFEN_81", dbds.GetValue("Code", 0), API.Core.ObjectTypes.OperationBind, false);
            }
        }
    }
}
