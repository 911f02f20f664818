/*
 * Handles item events for a form that binds operations to a parent manufacturing order form, whose
 * UID is kept in the "FatherUID" user data source. Closing the form clears the parent's
 * "ChildForm" value. Selecting a row in the operation grid rebuilds the "OBSelIN" and "OBSelOut"
 * tables by calling FillSelectedItems once per direction. FillSequenceAndDscription fills the
 * sequence and description columns from the manufacturing order lines. Both the selection handler
 * and FillSequenceAndDscription read the order object that FormDataHolder stores under this form's
 * UID and the key "udo".
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UDO.Queries;
using CylaLia.ProcessForce.UI.Forms.Utils;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {




        /// <summary>
        /// Runs after the form closes and clears the parent form's "ChildForm" value, but only when
        /// FatherUID is not blank and the parent form can still be found.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            DataSource dataSource = itemEvent.CurrentForm.DataSources; 
            SAPbouiCOM.UserDataSources uds = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource FatherUID = uds.Item("FatherUID");
            try
            {
                string fatherFormUid = FatherUID.Value.Trim();
                if (!String.IsNullOrEmpty(fatherFormUid))
                {
                    SAPbouiCOM.Form frm = null;
                    try
                    {
                        // If the lookup throws, the empty catch leaves frm null, so the parent is
                        // skipped instead of the close event failing.
                        frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(fatherFormUid);
                    }
                    catch { }
                    if (frm != null)
                    {
                        DataSource fatherDs = frm.DataSources;
                        SAPbouiCOM.UserDataSources fatherUds = fatherDs.UserDataSources;
                        SAPbouiCOM.UserDataSource ChildForm = fatherUds.Item("ChildForm");
                        ChildForm.Value = String.Empty;
                        {
                            Memory.ReleaseComObject(fatherDs, fatherUds, ChildForm);
                        }
                    }
                }
            }
            finally
            {
                {
                    // The finally block releases these COM objects whether or not a parent form
                    // was found.
                    Memory.ReleaseComObject(dataSource, uds, FatherUID);
                }
            }
        }


        /// <summary>
        /// Rebuilds the input and output tables for the operation selected in the "OBOpGrd" grid.
        /// </summary>
        private void OperationGridSelectionChanged(SAPbouiCOM.Form frm)
        {

            try
            {
                // Freezing stops repainting while both tables are cleared and refilled. The
                // finally block unfreezes the form even after an early return.
                frm.Freeze(true);
                DataTable IN = frm.DataSources.DataTables.Item("OBSelIN");
                DataTable OUT = frm.DataSources.DataTables.Item("OBSelOut");
                // The tables are cleared before the selection is checked, so they stay empty when
                // no row is selected.
                IN.Rows.Clear();
                OUT.Rows.Clear();
                String fatherFormId = frm.DataSources.UserDataSources.Item("FatherUID").Value.Trim();
                DBDataSource MainOpDbDS = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(fatherFormId).DataSources.DBDataSources.Item("@DORBEFEN_MOR14");
                SAPbouiCOM.Grid opGrid = frm.Items.Item("OBOpGrd").Specific as SAPbouiCOM.Grid;
                int selectedRow;

                try
                {
                    // This reads the first row in selection order. If the call throws, the method
                    // returns and the tables stay empty.
                    selectedRow = opGrid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                }
                catch { return; }

                if (selectedRow == -1)
                    return;

                // Grid rows are mapped to data table rows before any values are read. A result of
                // -1 is treated as having no data row.
                int row = opGrid.GetDataTableRowIndex(selectedRow);

                if (row != -1)
                {
                    IManufacturingOrder udo = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(frm.UniqueID, "udo");
                    DataTable dt = opGrid.DataTable;
                    string opCode = dt.GetValue("U_OprCode", row);
                    int rtgOpCode = dt.GetValue("U_RtgOprCode", row);
                    // The same dictionary is used for both calls, and only U_Direction changes.
                    // For example, with routing operation code 10 the first call gets U_RtgOprCode
                    // "10" and U_Direction "I" and fills IN. The second call gets "O" and fills
                    // OUT.
                    Dictionary<string, string> pars = new Dictionary<string, string>();
                    pars.Add("U_OprCode", opCode);
                    pars.Add("U_RtgOprCode", rtgOpCode.ToString());
                    pars.Add("U_Direction", "I");
                    FillSelectedItems(pars, udo, IN);
                    pars["U_Direction"] = "O";
                    FillSelectedItems(pars, udo, OUT);
                }
            }
            finally
            {
                frm.Freeze(false);
            }

        }

        /// <summary>
        /// Looks up the order object under the given form UID and passes it to the overload below.
        /// </summary>
        private void FillSequenceAndDscription(DataTable dt, string formUid)
        {
            IManufacturingOrder udo = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(formUid, "udo");
            FillSequenceAndDscription(dt, udo);
        }
        private void FillSequenceAndDscription(DataTable dt, IManufacturingOrder udo)
        {
            int rows = dt.Rows.Count;
            for (int i = 0; i < rows; i++)
            {
                int baseLine = dt.GetValue("U_BaseLine", i);
                string type = dt.GetValue("U_ItemType", i);
                string desc = string.Empty;
                int sequence = 0;
                switch (type)
                {
                    case "IT":
                        var prow = udo.Items.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (prow != null)
                        {
                            desc = prow.U_Description;
                            sequence = prow.U_Sequence;
                        }
                        break;
                    case "SC":
                        var srow = udo.Scraps.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (srow != null)
                        {
                            desc = srow.U_Description;
                            sequence = srow.U_Sequence;
                        }
                        break;
                    case "CP":
                        var crow = udo.Coproducts.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (crow != null)
                        {
                            desc = crow.U_Description;
                            sequence = crow.U_Sequence;
                        }
                        break;
                    case "PH":
                        var prhatom = udo.Phantoms.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (prhatom != null)
                        {
                            desc = prhatom.U_Description;
                            sequence = prhatom.U_Sequence;
                        }
                        break;
                }
                // An unknown type or a missing match still writes a sequence of "0" and an empty
                // name.
                dt.SetValue("U_Sequence", i, sequence.ToString());
                dt.SetValue("ItemName", i, desc);
            }
        }

        /// <summary>
        /// Only the exact string "I" maps to Input. Any other value, including "i" or null, maps to
        /// Output.
        /// </summary>
        private Enumerators.ItemDirection GetItemDirectionFormString(string type)
        {
            return type == "I" ? Enumerators.ItemDirection.Input : Enumerators.ItemDirection.Output;
        }

    }
}
