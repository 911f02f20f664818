/*
 * Builds a single-selection picker of routing operations that the clicked grid row's operation can
 * overlay, and opens it. It reads the row's sequence from the grid's data table and loads the bill
 * of materials from the form. It then collects two kinds of candidates into the "OperOverlay" data
 * table. The first kind comes from the own BOMs of phantom input/output lines, leaving out
 * operations with the current operation code. The second kind is earlier-sequence operations from
 * the form's own grid. The form stays frozen throughout, and the selector opens only when at least
 * one candidate exists.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.MatrixManagment;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Menu;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        private void OpenOperationOverlayCFL(Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Freezing suppresses redraws while rows are built, and the finally block
                // unfreezes the form even when a lookup throws.
                form.Freeze(true);
                var dataTable = form.DataSources.DataTables.Item("OprGrdDT");
                var cflDataTable = form.DataSources.DataTables.Item("OperOverlay");
                // Clearing stops rows from an earlier opening of the picker from piling up with
                // the new ones.
                cflDataTable.Rows.Clear();
                var grid = (SAPbouiCOM.Grid) form.Items.Item(itemEvent.ItemUID).Specific;
                // The clicked grid row is translated to its data table index before the sequence
                // is read, so the value comes from the matching data row.
                int currentSeq = dataTable.GetValue("U_OprSequence", grid.GetDataTableRowIndex(itemEvent.Row));
                CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial bom =
                    CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials);
                bom.LoadFromForm(form);
                // First throws InvalidOperationException when no routing operation has currentSeq;
                // the finally block still unfreezes the form.
                var currentOper = bom.RoutingOperations.Where(e => e.U_OprSequence == currentSeq).First();
                foreach (var phantom in bom.RoutingsOperationInputOutput.Where(e => e.U_LineType == "Phantom"))
                {
                    // The first item row with this item code and a revision date not later than
                    // now supplies the revision; phantoms without one are skipped.
                    var item = bom.Items.FirstOrDefault(e => e.U_ItemCode == phantom.U_ItemCode && e.U_RevDate <= DateTime.Now);
                    if (item == null) continue;
                    // An empty BOM code for the item and revision means the phantom has no BOM to
                    // draw operations from.
                    string odtCode = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, phantom.U_ItemCode, item.U_Revision);
                    if (string.IsNullOrEmpty(odtCode)) continue;
                    CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial bomPH =
                        CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterials);
                    bomPH.GetByKey(odtCode);
                    foreach (var oper in bomPH.RoutingOperations)
                    {
                        // Operations sharing the current operation's code are not offered as
                        // overlays.
                        if (oper.U_OprCode == currentOper.U_OprCode)
                        {
                            continue;
                        }
                        // Each row is appended first and then filled at Rows.Count - 1, the index
                        // of the new last row.
                        cflDataTable.Rows.Add(1);
                        cflDataTable.SetValue("U_LineNum", cflDataTable.Rows.Count - 1, oper.U_LineNum);
                        cflDataTable.SetValue("U_OprCode", cflDataTable.Rows.Count - 1, oper.U_OprCode);
                        cflDataTable.SetValue("U_OprSequence", cflDataTable.Rows.Count - 1, oper.U_OprSequence);
                        cflDataTable.SetValue("U_OprName", cflDataTable.Rows.Count - 1, GetOperationName(oper.U_OprCode));
                        cflDataTable.SetValue("U_PhantomBOMCode", cflDataTable.Rows.Count - 1, bomPH.Code);
                    }
                }
                // Only earlier operations qualify, and the test is strict: with currentSeq 30,
                // rows at 10 and 20 are added, while rows at 30 and 40 are not. Rows with an empty
                // operation code are skipped.
                for (int a = 0; a < dataTable.Rows.Count; a++)
                {
                    var seq = dataTable.GetValue("U_OprSequence", a);
                    var operCode = dataTable.GetValue("U_OprCode", a);
                    if (seq < currentSeq && !string.IsNullOrEmpty(operCode))
                    {
                        cflDataTable.Rows.Add(1);
                        cflDataTable.SetValue("U_LineNum", cflDataTable.Rows.Count - 1, dataTable.GetValue("U_LineNum", a));
                        cflDataTable.SetValue("U_OprCode", cflDataTable.Rows.Count - 1, dataTable.GetValue("U_OprCode", a));
                        cflDataTable.SetValue("U_OprSequence", cflDataTable.Rows.Count - 1, dataTable.GetValue("U_OprSequence", a));
                        cflDataTable.SetValue("U_OprName", cflDataTable.Rows.Count - 1, dataTable.GetValue("OperationName", a));
                        // An empty phantom code marks the row as belonging to this BOM rather than
                        // to a phantom's BOM.
                        cflDataTable.SetValue("U_PhantomBOMCode", cflDataTable.Rows.Count - 1, string.Empty);
                    }
                }
                // With no candidates collected, no selector opens.
                if (cflDataTable.Rows.Count > 0)
                {
                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.DataTable = cflDataTable;
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_CFL_Title");
                    // Both arrays are positional, with the fourth entry hidden and the last two
                    // captions being the raw column names.
                    DataSelectorForm.GridVisibles = new bool[] { true, true, true, false, true };
                    DataSelectorForm.GridCaptions = new string[] { Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRC"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRN"),
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRS"), "U_LineNum", "U_PhantomBOMCode" };
                    DataSelectorForm.OpenForm("OperOver", itemEvent, true);
                }
            }
            finally { form.Freeze(false); }
        }
    }
}
