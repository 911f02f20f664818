/*
 * Handles events of the form that binds items to manufacturing order operations. When an operation
 * row is chosen, the order stored for this form is fetched and its input and output items are
 * loaded as XML into the two lower grids. Input items that already have an input/output row for
 * the chosen operation are left out. On close, the form clears the ChildForm value on the parent
 * form named in its own FatherUID data source.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryManager;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.UDO;
using CylaLia.Core.DI.UDO.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.ActionFactory.Manager.CustomPanel;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.ApplicationRegistration;
using CylaLia.ProcessForce.Extensions.CFL;
using CylaLia.ProcessForce.FormExtentions.CustomPanel;
using CylaLia.ProcessForce.Helpers;
using CylaLia.ProcessForce.Packages.ManufacturingOrder;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BoModalResult = CylaLia.ProcessForce.API.Enumerators.BoModalResult;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            DataSource dataSources = itemEvent.CurrentForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource fatherUid = userDataSources.Item("FatherUID");
            try
            {
                string parentUniqueID = fatherUid.Value.Trim();
                if (!string.IsNullOrEmpty(parentUniqueID))
                {
                    Form parentForm = null;
                    // If the parent form is no longer open, Forms.Item throws. The exception is
                    // swallowed so that only the parent step is skipped and the close continues.
                    try { parentForm = ConnectionHolder.Application.Forms.Item(parentUniqueID); } catch { }

                    if (parentForm != null)
                    {
                        DataSource parentDataSources = parentForm.DataSources;
                        UserDataSources parentUserDataSources = parentDataSources.UserDataSources;
                        UserDataSource childForm = parentUserDataSources.Item("ChildForm");
                        // Clears the parent's reference to this child form.
                        childForm.Value = string.Empty;
                        Memory.ReleaseComObject(new object[] { parentDataSources, parentUserDataSources, childForm });
                    }
                }
            }
            finally
            {
                // Runs in finally so these COM wrappers are released even if reading or clearing
                // the parent's data source throws.
                Memory.ReleaseComObject(new object[] { dataSources, userDataSources, fatherUid });
            }
        }

        private void OperationGridSelectionChanged(Form frm)
        {
            try
            {
                // Freezing holds back redraws while both grids reload. The finally block unfreezes
                // the form even if loading throws.
                frm.Freeze(true);
                int selectedRow = GetOperationSelectedRow(frm);
                // A value of -1 means no operation row is selected, so the grids are left
                // unchanged.
                if (selectedRow != -1)
                {
                    //Load the In and Out gird
                    IManufacturingOrder mor = FormDataHolder.GetResource(frm.UniqueID, "udo");

                    {
                        LoadInOutItems(frm, mor, selectedRow);
                        LoadSelectedInOutItems(frm, mor, selectedRow);
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public void LoadInOutItems(Form frm, IManufacturingOrder mor, int selectedRow = -1)
        {
            if (selectedRow == -1)
            {
                // Callers may omit the row. It is then read from the operation grid's current
                // selection.
                selectedRow = GetOperationSelectedRow(frm);
            }

            //load the IN items.
            var grid = (frm.Items.Item("OBOpGrd").Specific as Grid);
            DataTable dt = grid.DataTable;
            // These two codes identify the chosen operation and are used to filter both item
            // lists.
            int RtgOprCode = dt.GetValue("U_RtgOprCode", selectedRow);
            string oprCode = dt.GetValue("U_OprCode", selectedRow);

            var dataTable = GetInItems(mor, RtgOprCode, oprCode).Toxml();

            // Only data is loaded, so the data table's columns must already match the serialized
            // rows. Collapse level 1 folds the grid's first grouping level.
            frm.DataSources.DataTables.Item("OBInptDT").LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, dataTable);
            (frm.Items.Item("OBInptGrd").Specific as Grid).CollapseLevel = 1;

            //load the OUT items.
            var dataTableOut = GetOutItems(mor, RtgOprCode, oprCode).Toxml();

            frm.DataSources.DataTables.Item("OBOutDT").LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, dataTableOut);
            (frm.Items.Item("OBOutGrd").Specific as Grid).CollapseLevel = 1;
        }

        private API.UI.Tools.DataTables.DataTable GetInItems(IManufacturingOrder mor, int rtgOprCode, string oprCode)
        {
            // Builds a key of item type plus base line for each input/output row already tied to
            // this routing operation and operation code. Rows with a zero base line or an empty
            // routing code are ignored.
            var itemsAlreadySelectedForThisOperation = mor.RoutingOperationInputOutput.Where(x => x.U_BaseLine != 0 && !string.IsNullOrEmpty(x.U_RtgCode) && x.U_RtgOprCode == rtgOprCode && x.U_OprCode == oprCode).Select(q => $"{q.U_ItemType}{q.U_BaseLine.ToString()}");

            IEnumerable<API.UI.Tools.DataTables.DataTableRow> items = mor.Items.Where(x => !string.IsNullOrEmpty(x.U_ItemCode) && (!itemsAlreadySelectedForThisOperation.Contains(($"{(API.Enumerators.ManufacturingComponentType.Item).ToString()}{x.U_LineNum.ToString()}")))).OrderBy(q => q.U_Sequence).Select(z => new API.UI.Tools.DataTables.DataTableRow("IT", z.U_ItemCode, z.U_Description, z.U_Sequence, z.U_LineNum));

            // Wraps the rows in a table of the default predefined type with an empty name, ready
            // for Toxml.
            return new API.UI.Tools.DataTables.DataTable(default(API.UI.Tools.DataTables.PredefinedDataTableType), "") { Rows = items.ToArray() };
        }
    }
}
