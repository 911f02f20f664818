/*
 * Part of the item event handler for the manufacturing order operation bind form. It builds the
 * list of coproduct and scrap output items not yet bound to a routing operation, and reloads the
 * form's selected input and output tables for the chosen operation row. It also maps the visual
 * selection in the "OBOpGrd" grid to a data table row index, which is the kind of index
 * LoadSelectedInOutItems reads from that grid. The sequence and description fill looks up the
 * order stored for the form before delegating.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.UI.Events.Custom.ManufacturingOrderOperationBind;
using CylaLia.ProcessForce.API.UI.Tools.DataTables;
using CylaLia.ProcessForce.Infrastructure.Logging;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using DataTable = SAPbouiCOM.DataTable;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        private API.UI.Tools.DataTables.DataTable GetOutItems(IManufacturingOrder mor, int rtgOprCode, string oprCode)
        {
            var itemsAlreadySelectedForThisOperation =
                mor.RoutingOperationInputOutput.Where(
                        x => x.U_BaseLine != 0 && !string.IsNullOrEmpty(x.U_RtgCode) && x.U_RtgOprCode == rtgOprCode && x.U_OprCode == oprCode)
                    .Select(q => string.Format("{0}{1}", q.U_ItemType, q.U_BaseLine.ToString()));

            IEnumerable<DataTableRow> scr = null, copr = null;

            // Each branch writes only its own variable, and both are set once Invoke returns.
            System.Threading.Tasks.Parallel.Invoke(
                () =>
                    {
                        scr =
                            mor.Scraps.Where(
                                x => !string.IsNullOrEmpty(x.U_ItemCode) && !itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.Scrap.ToString(),  x.U_LineNum.ToString())))
                                .OrderBy(q => q.U_Sequence)
                                .Select(z => new DataTableRow("SC", z.U_ItemCode, z.U_Description, z.U_Sequence, z.U_LineNum));
                    },
                () =>
                    {
                        copr =
                            mor.Coproducts.Where(
                                x => !string.IsNullOrEmpty(x.U_ItemCode) &&
                                     !itemsAlreadySelectedForThisOperation.Contains(string.Format("{0}{1}", ManufacturingComponentType.Coproduct.ToString(), x.U_LineNum.ToString())))
                                .OrderBy(q => q.U_Sequence)
                                .Select(z => new DataTableRow("CP",  z.U_ItemCode, z.U_Description, z.U_Sequence, z.U_LineNum));
                    });

            // Coproduct rows come first, then scraps, each group ordered by sequence. Union drops
            // any row equal to one already taken.
            return new API.UI.Tools.DataTables.DataTable(API.UI.Tools.DataTables.PredefinedDataTableType.Custom, string.Empty) { Rows = copr.Union(scr).ToArray() };


        }

        [JoinpointDiagnosticContext(JoinpointDiagnosticContextKind.Debug)]
        public static void LoadSelectedInOutItems(Form frm, IManufacturingOrder udo, int selectedRow)
        {
            try
            {
                DataTable selIn = frm.DataSources.DataTables.Item("OBSelIN");
                // The old rows are cleared so that a previous operation's selection does not stay
                // listed.
                selIn.Rows.Clear();

                DataTable selOut = frm.DataSources.DataTables.Item("OBSelOut");
                selOut.Rows.Clear();

                var _OpGrdDT = (frm.Items.Item("OBOpGrd").Specific as Grid).DataTable;
                // selectedRow must be a data table row index, as returned by
                // GetOperationSelectedRow.
                int rtgOprCode = _OpGrdDT.GetValue("U_RtgOprCode", selectedRow);
                string oprCode = _OpGrdDT.GetValue("U_OprCode", selectedRow);

                Dictionary<string, string> opParam = new Dictionary<string, string>
                                                         {
                                                             { "U_OprCode", oprCode },
                                                             { "U_RtgOprCode", rtgOprCode.ToString() },
                                                             { "U_Direction", "I"}
                                                         };
                FillSelectedItems(opParam, udo, selIn);
                // The same filter is reused, and only the direction changes. "I" fills OBSelIN
                // with inputs, and "O" fills OBSelOut with outputs.
                opParam["U_Direction"] = "O";
                FillSelectedItems(opParam, udo, selOut);

            }
            catch (Exception e)
            {
                throw;
            }
        }

        [JoinpointDiagnosticContext(JoinpointDiagnosticContextKind.Debug)]
        public static int GetOperationSelectedRow(Form frm)
        {
            try
            {
                var grd = frm.Items.Item("OBOpGrd").Specific as Grid;
                int tmpSelectedRow;
                try
                {
                    // Reading the first selected row throws when nothing is selected, so the catch
                    // turns that into -1.
                    tmpSelectedRow = grd.Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder);
                }
                catch
                {
                    tmpSelectedRow = -1;
                    return tmpSelectedRow;
                }

                if (tmpSelectedRow == -1)
                    return -1;

                // The index is converted from the grid's visual row to the underlying data table
                // row, which is the index GetValue expects.
                var selectedRow = grd.GetDataTableRowIndex(tmpSelectedRow);

                return selectedRow;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        private void FillSequenceAndDscription(DataTable dt, string formUid)
        {
            // The order is looked up by form UID under the "udo" key.
            IManufacturingOrder mor = FormDataHolder.GetResource(formUid, "udo");
            FillSequenceAndDscription(dt, mor);
        }
    }
}
