/*
 * Gathers every manufacturing relation reachable from one order by walking the relation records
 * recursively, and finds a grid column's position by its unique ID. Each relation row becomes a
 * mirror-relation document in a shared list passed by reference. That list also records which
 * parent/child pairs were already seen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Queries;
using System.Collections.Generic;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    
    partial class ManufacturingOrderRelationsEventHandler : ApplicationItemEvent
    {
        private void GetAllRelationsRecursive(int docEntryMOR, ref List<API.Documents.ManufacturingRelations.IManufacturingRelations> allRelatedRelations)
        {
            using (var recordSet = Query.SchedulingQueries.GetAllRelations("", docEntryMOR))
            {
                for (int i = 0; i < recordSet.RecordCount; i++)
                {
                    
                    // An empty field becomes 0, so the check below skips any row that lacks either
                    // end.
                    int parentDocEntry = (!string.IsNullOrEmpty(recordSet.Fields.Item("U_ParentDocEntry").Value.ToString()) ? recordSet.Fields.Item("U_ParentDocEntry").Value : 0);
                    int childDocEntry = (!string.IsNullOrEmpty(recordSet.Fields.Item("U_ChildDocEntry").Value.ToString()) ? recordSet.Fields.Item("U_ChildDocEntry").Value : 0);
                    // Rejecting a parent/child pair that is already listed is what ends the
                    // recursion when relations loop back on each other.
                    if (parentDocEntry != 0 && childDocEntry != 0 && allRelatedRelations.Any(a => a.U_ChildDocEntry == childDocEntry && a.U_ParentDocEntry == parentDocEntry)==false)
                    {
                        API.Documents.ManufacturingRelations.IManufacturingRelations mmr = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MirrorManufacturingRelations);

                        mmr.U_ItemCode = recordSet.Fields.Item("U_ItemCode").Value;
                        mmr.U_Revision = recordSet.Fields.Item("U_Revision").Value;
                        mmr.U_Quantity = recordSet.Fields.Item("U_Quantity").Value;
                        mmr.U_ParentDocEntry = parentDocEntry;
                        mmr.U_ParentLineNum = recordSet.Fields.Item("U_ParentLineNum").Value;
                        mmr.U_ChildDocEntry = childDocEntry;
                        mmr.U_ChildLineNum = recordSet.Fields.Item("U_ChildLineNum").Value;
                        mmr.U_ChildType = recordSet.Fields.Item("U_ChildType").Value;

                        allRelatedRelations.Add(mmr);
                        // The walk continues from whichever end is not the current order. For
                        // current order 10, a row linking parent 5 to child 10 continues at 5, and
                        // a row linking 10 to 12 continues at 12.
                        GetAllRelationsRecursive(mmr.U_ChildDocEntry == docEntryMOR ? mmr.U_ParentDocEntry : mmr.U_ChildDocEntry, ref allRelatedRelations);
                    }
                    // Without this advance the loop would read the same row every time.
                    recordSet.MoveNext();
                }
            }
        }

        private int GetGridColumnNumberByName(SAPbouiCOM.Grid grid, string columnName)
        {
            // Positions are 1-based, so a match on the third column returns 3.
            int columnNumber = 1;
            foreach (SAPbouiCOM.GridColumn grdColumn in grid.Columns)
            {
                if (grdColumn.UniqueID == columnName)
                {
                    return columnNumber;
                }
                columnNumber++;
            }
            // 0 means no column has that ID, since a real position is never 0.
            return 0;
        }
    }
}
