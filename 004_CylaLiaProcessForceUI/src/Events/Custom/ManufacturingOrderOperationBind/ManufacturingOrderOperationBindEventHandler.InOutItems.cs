/*
 * Fills the input and output item lists of an operation-binding form from a manufacturing order
 * stored for that form. When a row in the operation grid is selected, its routing-operation code
 * and operation code are read. Order items, scraps and coproducts not yet bound to that operation
 * are serialized into the available-item data tables. Bound rows for the same operation are copied
 * into the selected-item tables through FillSelectedItems. Helpers resolve the selected data-table
 * row, fill sequence and description by type code, and map direction strings.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.ProcessForce.API.UI.Tools.DataTables;
using CylaLia.ProcessForce.API.UI.Tools.Grids;
using CylaLia.ProcessForce.Models.Responses.Documents;
using CylaLia.ProcessForce.Validators;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Grid = SAPbouiCOM.Grid;
using DataTable = SAPbouiCOM.DataTable;
using XmlHelper = CylaLia.ProcessForce.API.UI.XmlHelper;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reloads both item lists for the selected operation row, and returns without changes when
        /// the grid is missing or nothing is selected. The finally block unfreezes the form on
        /// every exit, including these early returns and any exception from the loaders.
        /// </summary>
        private void OperationGridSelectionChanged(Form frm)
        {
            try
            {
                var opGrd = frm.Items.Item("OBOpGrd").Specific as Grid;

                if (opGrd == null)
                    return;
                if (opGrd.Rows.SelectedRows.Count == 0)
                    return;

                frm.Freeze(true);
                // The order object is stored per form under the key "udo", so it must already be
                // registered for this form's UniqueID.
                var udo = FormDataHolder.GetResource<IManufacturingOrder>(frm.UniqueID, "udo");

                var selectedRow = GetOperationSelectedRow(frm);

                // GetOperationSelectedRow gives -1 when the selection cannot be read, and in that
                // case both lists keep their current contents.
                if (selectedRow != -1)
                {
                    LoadInOutItems(frm, udo, selectedRow);
                    LoadSelectedInOutItems(frm, udo, selectedRow);
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// With the default of -1, the method looks up the selected row itself. Inputs come from
        /// the order's items, while outputs come from its scraps and coproducts. Each list is
        /// loaded data-only into its form data table, and the grid is then collapsed to level 1.
        /// </summary>
        public void LoadInOutItems(Form frm, IManufacturingOrder mor, int selectedRow = -1)
        {
            if (selectedRow == -1)
                selectedRow = GetOperationSelectedRow(frm);

            var dt = (frm.Items.Item("OBOpGrd").Specific as Grid).DataTable;
            // Together these two keys identify the routing operation, and the same pair filters
            // the available and the selected lists.
            var rtgOprCode = ToInt(dt.GetValue("U_RtgOprCode", selectedRow));
            var oprCode = ToString(dt.GetValue("U_OprCode", selectedRow));
            var Fin = GetInItems(mor, rtgOprCode, oprCode).Toxml();
            // dxs_DataOnly loads rows only, so the columns of OBInptDT have to match the XML that
            // Toxml produces.
            frm.DataSources.DataTables.Item("OBInptDT").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, Fin);
            (frm.Items.Item("OBInptGrd").Specific as Grid).CollapseLevel = 1;

            var Fout = GetOutItems(mor, rtgOprCode, oprCode).Toxml();
            frm.DataSources.DataTables.Item("OBOutDT").LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, Fout);
            (frm.Items.Item("OBOutGrd").Specific as Grid).CollapseLevel = 1;

        }

        private API.UI.Tools.DataTables.DataTable GetInItems(IManufacturingOrder mor, int rtgOprCode, string oprCode)
        {
            var itemsAlreadySelectedForThisOperation = mor.RoutingOperationInputOutput
                .Where(x => x.U_BaseLine != 0 && !string.IsNullOrEmpty(x.U_RtgCode) && x.U_RtgOprCode == rtgOprCode && x.U_OprCode == oprCode)
                .Select(q => $"{q.U_ItemType}{q.U_BaseLine.ToString()}");


            // Lines without an item code are skipped. The rest are sorted by sequence and tagged
            // "IT", the same code that FillSequenceAndDscription switches on.
            var CreatePositions =
                    from b in mor.Items
                    where !string.IsNullOrEmpty(b.U_ItemCode)
                         && !itemsAlreadySelectedForThisOperation.Contains($"{ManufacturingComponentType.Item.ToString()}{b.U_LineNum.ToString()}")
                    orderby b.U_Sequence
                    select new DataTableRow("IT",
                            b.U_ItemCode,
                            b.U_Description,
                            b.U_Sequence,
                            b.U_LineNum
                        );
            var dt = new API.UI.Tools.DataTables.DataTable()
            {
                Rows = CreatePositions.ToArray()
            };
            return dt;
        }

        private API.UI.Tools.DataTables.DataTable GetOutItems(IManufacturingOrder mor, int rtgOprCode, string oprCode)
        {
            var itemsAlreadySelectedForThisOperation = mor.RoutingOperationInputOutput
                .Where(x => x.U_BaseLine != 0 && !string.IsNullOrEmpty(x.U_RtgCode) && x.U_RtgOprCode == rtgOprCode && x.U_OprCode == oprCode)
                .Select(q => $"{q.U_ItemType}{q.U_BaseLine.ToString()}");


            // Both variables start empty so they have a value before the parallel assignments.
            // Parallel.Invoke returns only after both actions finish. The actions only build
            // deferred queries, which run at ToArray.
            var CreatePositionsScraps = Enumerable.Empty<DataTableRow>();
            var CreatePositionsCopr = Enumerable.Empty<DataTableRow>();

            Parallel.Invoke(
                () =>
                {


                    CreatePositionsScraps =
                    from b in mor.Scraps
                    where !string.IsNullOrEmpty(b.U_ItemCode)
                            && !itemsAlreadySelectedForThisOperation.Contains($"{ManufacturingComponentType.Scrap.ToString()}{b.U_LineNum.ToString()}")
                    orderby b.U_Sequence
                    select new DataTableRow("SC",
                            b.U_ItemCode,
                            b.U_Description,
                            b.U_Sequence,
                            b.U_LineNum
                        );
                },
                 () =>
                 {

                     CreatePositionsCopr =
                     from b in mor.Coproducts
                     where !string.IsNullOrEmpty(b.U_ItemCode)
                             && !itemsAlreadySelectedForThisOperation.Contains($"{ManufacturingComponentType.CoProduct.ToString()}{b.U_LineNum.ToString()}")
                     orderby b.U_Sequence
                     select new DataTableRow("CP",
                             b.U_ItemCode,
                             b.U_Description,
                             b.U_Sequence,
                             b.U_LineNum
                         );
                 }
                   );



            // Coproducts come before scraps, each block in its own sequence order. Union drops any
            // rows that DataTableRow equality treats as duplicates.
            var dt = new API.UI.Tools.DataTables.DataTable()
            {
                Rows = CreatePositionsCopr.Union(CreatePositionsScraps).ToArray()
            };
            return dt;
        }
        /// <summary>
        /// Clears both selected-item tables and refills them from the order's bindings for the
        /// selected operation. The first call uses direction "I" and fills OBSelIN. The second
        /// reuses the same criteria dictionary with the direction switched to "O" and fills
        /// OBSelOut.
        /// </summary>
        public static void LoadSelectedInOutItems(Form frm, IManufacturingOrder udo, int selectedRow)
        {

            var dataSelInput = frm.DataSources.DataTables.Item("OBSelIN");
            dataSelInput.Rows.Clear();
            var dataSelOut = frm.DataSources.DataTables.Item("OBSelOut");
            dataSelOut.Rows.Clear();


            var dt = (frm.Items.Item("OBOpGrd").Specific as Grid).DataTable;
            var rtgOprCode = ToInt(dt.GetValue("U_RtgOprCode", selectedRow));
            var oprCode = ToString(dt.GetValue("U_OprCode", selectedRow));
            var FillingCriteria = new Dictionary<string, string>()
            {
                { "U_OprCode",oprCode },
                { "U_RtgOprCode",rtgOprCode.ToString() },
                {"U_Direction","I" }
            };
            FillSelectedItems(FillingCriteria, udo, dataSelInput);
            FillingCriteria["U_Direction"] = "O";
            FillSelectedItems(FillingCriteria, udo, dataSelOut);




        }

        /// <summary>
        /// Returns the data-table row behind the first selected grid row in selection order, or -1.
        /// Item(0, ...) throws when no row is selected, and the catch turns that into -1.
        /// GetDataTableRowIndex is needed because grid rows and data-table rows need not line up.
        /// </summary>
        public static int GetOperationSelectedRow(SAPbouiCOM.Form frm)
        {
            var grdOperations = frm.Items.Item("OBOpGrd").Specific as SAPbouiCOM.Grid;


            int index;
            try
            {
                index = grdOperations.Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder);
            }
            catch
            {
                return -1;
            }

            if (index == -1)
                return -1;
            return grdOperations.GetDataTableRowIndex(index);
        }

        /// <summary>
        /// Looks up the order stored for the form UID, then fills the table from it.
        /// </summary>
        private void FillSequenceAndDscription(DataTable dt, string formUid)
        {
            var udo = FormDataHolder.GetResource<IManufacturingOrder>(formUid, "udo");

            FillSequenceAndDscription(dt, udo);
        }


        private void FillSequenceAndDscription(DataTable dt, IManufacturingOrder udo)
        {

            var dtRowCount = dt.Rows.Count;

            for (int i = 0; i < dtRowCount; i++)
            {
                var baseLine = ToInt(dt.GetValue("U_BaseLine", i));
                var itemtype = ToString(dt.GetValue("U_ItemType", i));
                var description = string.Empty;
                var sequence = 0;
                switch (itemtype)
                {
                    case "IT":
                        var item = udo.Items.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (item is null)
                            break;
                        description = item.U_Description;
                        sequence = item.U_Sequence;
                        break;
                    case "SC":
                        var scrap = udo.Scraps.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (scrap is null)
                            break;
                        description = scrap.U_Description;
                        sequence = scrap.U_Sequence;
                        break;
                    case "CP":
                        var copr = udo.Coproducts.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (copr is null)
                            break;
                        description = copr.U_Description;
                        sequence = copr.U_Sequence;
                        break;
                    case "PH":
                        var ph = udo.Phantoms.FirstOrDefault(p => p.U_LineNum == baseLine);
                        if (ph != null)
                        {
                            description = ph.U_Description;
                            sequence = ph.U_Sequence;
                        }

                        break;
                }

                // The sequence is written as text.
                dt.SetValue("U_Sequence", i, sequence.ToString());
                dt.SetValue("ItemName", i, description);
            }
        }

        /// <summary>
        /// The comparison ignores case, so "I", "i", "in" and "IN" give In. Any other text,
        /// including an empty string, gives Out. A null argument throws at ToLowerInvariant.
        /// </summary>
        public static ItemDirection GetItemDirectionFormString(string type)
        {
            var s = type.ToLowerInvariant();
            if (s == "i" || s == "in")
                return ItemDirection.In;
            return ItemDirection.Out;
        }

    }



}
