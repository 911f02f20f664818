/*
 * Copies Guid and ParentGuid values from a costing entry's rolled report rows onto the in-memory
 * bill of materials tree held in DataManager.Data, so tree nodes carry the same identifiers as the
 * report rows. For each report row it finds the BOM by code and, depending on the row's line type,
 * re-links raw materials, routings, scrap, coproducts, or routing operations and their resources,
 * pairing items by index only when the counts agree. Two small helpers read flags from a form's
 * user data sources ("UseFGBS" and "CalcType") and release the COM objects they touch.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.API.Costing.New;

using System.Linq;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    partial class CostedBillOfMaterialsGuiManager
    {

        /// <summary>
        /// For each report row, looks up the BOM whose Code equals the row's U_BomCode and edits
        /// that object in place; rows whose code matches no BOM change nothing.
        /// </summary>
        internal void UpdateGuidsFromCostingEntry(IItemCostingEntry costing)
        {
            //some guids in BillOfMaterialsData objects not match data from CostingEntryRows.
            //in that situation we have some issue with refreshing data and order of rows while showing data to user on Ui Datatable level, we need to update guids after calling RefreshDataEx in DataManager object
            try
            {
                foreach (var row in costing.RolledReport.Rows)
                {
                    BillOfMaterials bom = null;
                    // The lookup writes its result through ref, and bom stays null when nothing
                    // matches, which the following check relies on.
                    GetBillOfMaterialsByCode(row.U_BomCode, DataManager.Data, ref bom);
                    if (bom != null)
                    {
                        switch (row.U_LineType)
                        {

                            case CostedBomLineType.FinalGood:
                                bom.Guid = row.U_Guid;
                                // Children here are rows whose U_ParentGuid equals this row's
                                // U_Guid and whose type is RawMaterial or SubAssy, kept in report
                                // order. With 3 such rows and 3 raw materials, element i takes row
                                // i's U_Guid; with 3 rows and 2 raw materials, no raw material is
                                // updated at all.
                                var rawMaterials = costing.RolledReport.Rows.Where(p => p.U_ParentGuid == row.U_Guid && (p.U_LineType == CostedBomLineType.RawMaterial || p.U_LineType == CostedBomLineType.SubAssy)).ToList();
                                if (rawMaterials.Count == bom.RawMaterials.Count)
                                {
                                    for (int i = 0; i < rawMaterials.Count; i++)
                                    {
                                        // ParentGuid comes from bom.Guid, which was assigned just
                                        // above, so the two steps must stay in this order.
                                        bom.RawMaterials[i].ParentGuid = bom.Guid;
                                        bom.RawMaterials[i].Guid = rawMaterials[i].U_Guid;
                                    }
                                }
                                // Routings, scrap and coproducts only get their ParentGuid reset,
                                // and their own Guid is left as is. Scrap and coproduct items are
                                // dynamic, so a missing ParentGuid member fails only at run time.
                                foreach (Routing bomRouting in bom.Routings)
                                {
                                    bomRouting.ParentGuid = bom.Guid;
                                }
                                foreach (dynamic sc in bom.Scrap)
                                {
                                    sc.ParentGuid = bom.Guid;
                                }
                                foreach (dynamic cp in bom.Coproducts)
                                {
                                    cp.ParentGuid = bom.Guid;
                                }
                                break;

                            // Uses the same raw-material pairing as the final good, but does not
                            // re-parent this BOM's routings, scrap or coproducts.
                            case CostedBomLineType.SubAssy:
                                bom.Guid = row.U_Guid;
                                var rawMaterials2 = costing.RolledReport.Rows.Where(p => p.U_ParentGuid == row.U_Guid && (p.U_LineType == CostedBomLineType.RawMaterial || p.U_LineType == CostedBomLineType.SubAssy)).ToList();
                                if (rawMaterials2.Count == bom.RawMaterials.Count)
                                {
                                    for (int i = 0; i < rawMaterials2.Count; i++)
                                    {
                                        bom.RawMaterials[i].ParentGuid = bom.Guid;
                                        bom.RawMaterials[i].Guid = rawMaterials2[i].U_Guid;
                                    }
                                }
                                break;

                            case CostedBomLineType.Operation:
                                // Only the first routing of the BOM is updated.
                                var routing = bom.Routings.FirstOrDefault();
                                // Operation rows are this row's children of type
                                // OperationResource. Operation i is paired with row i, and its
                                // resources with the CapacityWorkPlace rows under that operation
                                // row, again only when the counts are equal.
                                var operationsRows = costing.RolledReport.Rows.Where(p => p.U_ParentGuid == row.U_Guid && p.U_LineType == CostedBomLineType.OperationResource).ToList();
                                if (routing.Operations.Count == operationsRows.Count)
                                {
                                    for (int i = 0; i < routing.Operations.Count; i++)
                                    {
                                        var resourcesRow = costing.RolledReport.Rows.Where(p => p.U_ParentGuid == operationsRows[i].U_Guid && p.U_LineType == CostedBomLineType.CapacityWorkPlace).ToList();
                                        if (resourcesRow.Count == routing.Operations[i].Resources.Count)
                                        {
                                            for (int j = 0; j < resourcesRow.Count; j++)
                                            {
                                                routing.Operations[i].Resources[j].Guid = resourcesRow[j].U_Guid;
                                                // Unlike raw materials, operations and resources
                                                // take ParentGuid from the report row rather than
                                                // from their parent object in memory.
                                                routing.Operations[i].Resources[j].ParentGuid = resourcesRow[j].U_ParentGuid;
                                            }
                                        }
                                        routing.Operations[i].Guid = operationsRows[i].U_Guid;
                                        routing.Operations[i].ParentGuid = operationsRows[i].U_ParentGuid;
                                    }
                                }
                                // The routing takes this row's guid even when the operation counts
                                // differ and no operation was updated.
                                routing.Guid = row.U_Guid;
                                break;
                            default:

                                break;

                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the root through ref when its Code matches. Otherwise it checks each
        /// RawMaterials entry whose runtime type is exactly BillOfMaterials, so derived types and
        /// other line kinds are skipped. A direct child match returns at once, and a non-matching
        /// child is passed to GetBillOfMaterialsByGuid with the same code and ref.
        /// </summary>
        private void GetBillOfMaterialsByCode(string u_BomCode, BillOfMaterials data, ref BillOfMaterials bom)
        {
            if (data != null && data.Code == u_BomCode)
            {
                bom = data;
                return;
            }
            foreach (dynamic p in data.RawMaterials)
            {
                if (p.GetType() == typeof(BillOfMaterials))
                {
                    var res = (BillOfMaterials)p;
                    if (res.Code == u_BomCode)
                    {
                        bom = res;
                        return;
                    }
                    else {
                        GetBillOfMaterialsByGuid(u_BomCode, res, ref bom);
                    }
                }

            }
        }

        /// <summary>
        /// Returns true only for the exact value "Y" in the "UseFGBS" user data source, so any
        /// other value, including an empty one, gives false.
        /// </summary>
        private bool UseFinalGoodBatchSize(Form form)
        {
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("UseFGBS");

            try
            {
                if (userDataSource.ValueEx == "Y")
                {
                    return true;
                }
                return false;
            }
            finally
            {
                // The finally releases the three COM objects in reverse order of acquisition, even
                // when reading ValueEx throws.
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }
        /// <summary>
        /// Returns true only when the "CalcType" user data source holds exactly "D", and false for
        /// every other value.
        /// </summary>
        private bool UseDynamicCalculation(Form form)
        {
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("CalcType");
            try
            {
                if (userDataSource.ValueEx == "D")
                {
                    return true;
                }
                return false;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }
    }
}
