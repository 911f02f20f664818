/*
 * Handles parts of the bill-of-materials technology form. It decides whether time-calculation
 * columns can be edited in the operation-bind input and output grids, fills sequence and name
 * values into a selected-output data table, and reacts to combo box changes on the operation-bind
 * properties tab. It also marks one routing as the default. Several methods rebuild a
 * bill-of-materials document from the current form contents, then read it or, in one case, write
 * it back to the form. Methods that change the UI call Freeze(false) in a finally block, so redraw
 * resumes even when a step throws.
 */
#region

using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Factories;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.WindowManager;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.CapacityCalendars;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Scheduling.Logic;
using CylaLia.ProcessForce.Scheduling.Model;
using CylaLia.ProcessForce.UI.Events.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.UI.Window.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.UI.Window.ProductionOrder;
using SAPbouiCOM;
using BoMIUDOBean = CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial;
using ProductionOrderIUDOBean = CylaLia.ProcessForce.API.Documents.ProductionOrder.IProductionOrder;
using ProductionOrderUDOBean = CylaLia.ProcessForce.API.Documents.ProductionOrder.ProductionOrder;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        
        /// <summary>
        /// Makes U_InTimeCalc editable only when the given routing operation has no machine-issue
        /// resource. If the resource grid table is filled and shows this routing and operation, its
        /// rows are scanned. If it is empty or shows another operation, the BOM's resources are
        /// loaded from the form's RtgOprResource data and counted instead.
        /// </summary>
        private void EnableDisableOperationBingShedulingCalculations(Form frm, string rtgCode, int RtgOprCdode)
        {
            var Enable = true;
            var OprRscGrdDT = frm.DataSources.DataTables.Item("OprRscGrdDT");
            var RowCout = OprRscGrdDT.Rows.Count;
            if (RowCout == 0)
            {
                var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as BoMIUDOBean;
                (bom as UIUDOBean).LoadFromForm(frm, new string[] { "RtgOprResource" });
                // Enable stays true only when no resource matches the routing code, operation code
                // and Machine issue type. For example, two matching resources give a count of 2,
                // which disables the columns.
                Enable = bom.RoutingOperationResources.Count(p => p.U_RtgCode == rtgCode && (p.U_RtgOprCode == RtgOprCdode) && p.U_IssueType == IssueType.Machine) == 0;
            }
            else
            {
                // Only row 0 is checked to tell whether the grid shows the requested routing and
                // operation. The loop below treats every row as belonging to it.
                var RtgCodeGrd = OprRscGrdDT.GetValue("U_RtgCode", 0);
                var RtgOprCodeGrd = OprRscGrdDT.GetValue("U_RtgOprCode", 0);

                if (RtgCodeGrd == rtgCode && (RtgOprCdode == RtgOprCodeGrd))
                {
                    for (var i = 0; i < RowCout; i++)
                    {
                        // The grid path compares the raw stored code "B". One match is enough to
                        // disable editing, so the loop stops there.
                        if (OprRscGrdDT.GetValue("U_IssueType", i) == "B")
                        {
                            Enable = false;
                            break;
                        }
                    }
                }
                else
                {
                    var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as BoMIUDOBean;
                    (bom as UIUDOBean).LoadFromForm(frm, new string[] { "RtgOprResource" });
                    Enable = bom.RoutingOperationResources.Count(p => p.U_RtgCode == rtgCode && (p.U_RtgOprCode == RtgOprCdode) && p.U_IssueType == IssueType.Machine) == 0;
                }
            }

            var Items = frm.Items;
            var grd1 = (Grid) Items.Item("OBSelInGrd").Specific;
            var grd2 = (Grid) Items.Item("OBSelOutGr").Specific;

            // Both grids get the same setting, and each must contain a U_InTimeCalc column.
            grd1.Columns.Item("U_InTimeCalc").Editable = Enable;
            grd2.Columns.Item("U_InTimeCalc").Editable = Enable;
        }

        /// <summary>
        /// Loads a BOM from the whole form and handles each row of SelOtpDT whose U_ItemType is CP,
        /// SC, PH or IT. GetSequence returns a sequence number and a name, which are written back
        /// as strings into U_Sequence and ItemName. Rows of any other type are left unchanged.
        /// </summary>
        private void FillSequenceValues(Form frm, DataTable SelOtpDT)
        {
            var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
            (bom as UIUDOBean).LoadFromForm(frm);
            for (var i = 0; i < SelOtpDT.Rows.Count; i++)
            {
                var ItemCode = (string)SelOtpDT.GetValue("U_ItemCode", i);
                var ItemType = (string)SelOtpDT.GetValue("U_ItemType", i);
                // The cast expects U_BaseLine to hold an int; any other stored type throws an
                // InvalidCastException here.
                var baseLine = (int)SelOtpDT.GetValue("U_BaseLine", i);

                Tuple<int, string> valueTypleSeq;
                switch (ItemType)
                {
                    case "CP":
                        valueTypleSeq = GetSequence(bom, baseLine, ItemCode, ItemType);
                        SelOtpDT.SetValue("U_Sequence", i, valueTypleSeq.Item1.ToString());
                        SelOtpDT.SetValue("ItemName", i, valueTypleSeq.Item2.ToString());
                        break;
                    case "SC":
                        valueTypleSeq = GetSequence(bom, baseLine, ItemCode, ItemType);
                        SelOtpDT.SetValue("U_Sequence", i, valueTypleSeq.Item1.ToString());
                        SelOtpDT.SetValue("ItemName", i, valueTypleSeq.Item2.ToString());
                        break;
                    case "PH":
                        valueTypleSeq = GetSequence(bom, baseLine, ItemCode, ItemType);
                        SelOtpDT.SetValue("U_Sequence", i, valueTypleSeq.Item1.ToString());
                        SelOtpDT.SetValue("ItemName", i, valueTypleSeq.Item2.ToString());
                        break;
                    case "IT":
                        valueTypleSeq = GetSequence(bom, baseLine, ItemCode, ItemType);
                        SelOtpDT.SetValue("U_Sequence", i, valueTypleSeq.Item1.ToString());
                        SelOtpDT.SetValue("ItemName", i, valueTypleSeq.Item2.ToString());
                        break;
                    default:
                        continue;

                }
            }
        }

        /// <summary>
        /// Saves the operation-bind data tables to the form's DB data source before refilling the
        /// routing I/O item combo. This keeps edits made for the previously shown operation. The
        /// form stays frozen during both steps.
        /// </summary>
        private void OperationBindPropertiesTabOperationComboBoxChanged(Form frm)
        {

            try
            {
                frm.Freeze(true);
                SaveOperationBindDataTablesToDbDataSource(frm, true);
                FillRoutingIOItemComboBox(frm, null);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Repeats the operation-change steps after a direction change. The finally block calls
        /// Freeze(false) whether or not the steps succeed.
        /// </summary>
        private void OperationBindPropertiesTabDirectionComboBoxChanged(Form frm)
        {

            try
            {
                SaveOperationBindDataTablesToDbDataSource(frm, true);
                FillRoutingIOItemComboBox(frm, null);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// After saving, refills the properties table for the chosen item and then fills word codes
        /// and names into OBPprpDT. The order matters because the names are applied to the freshly
        /// filled rows.
        /// </summary>
        private void OperationBindPropertiesTabItemComboBoxChanged(Form frm)
        {
            try
            {
                frm.Freeze(true);
                SaveOperationBindDataTablesToDbDataSource(frm, true);
                FillRoutingIOPropertiesDataTable(frm);
                FillWordCodesNamesIOProp(frm.DataSources.DataTables.Item("OBPprpDT"));
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Sets U_IsDefault to "N" on every routing and then to "Y" on the clicked row, so at most
        /// one routing stays default. The result is loaded back only into the item that raised the
        /// event. Always returns false.
        /// </summary>
        private bool RoutingIsDefaultChanged(PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            try
            {
                frm.Freeze(true);


                var bom = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial) as IBillOfMaterial;

                (bom as UIUDOBean).LoadFromForm(frm, new string[] { itemEvent.ItemUID });

                for (int i = 0; i < bom.Routings.Count; i++)
                {
                    bom.Routings.SetCurrentLine(i);
                    bom.Routings.U_IsDefault = "N";
                }
                bom.Routings.SetCurrentLine(itemEvent.Row - 1);
                bom.Routings.U_IsDefault = "Y";
                (bom as UIUDOBean).LoadToForm(frm, new string[] { itemEvent.ItemUID });
                return false;
            }
            finally
            {
                frm.Freeze(false);
            }
        }
    }
}
