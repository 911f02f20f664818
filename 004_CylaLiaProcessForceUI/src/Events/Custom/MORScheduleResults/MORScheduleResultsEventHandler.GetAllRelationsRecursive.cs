/*
 * Builds in-memory manufacturing relation objects that link the given manufacturing orders to one
 * another. It first adds one relation for each order that names a parent order. It then reads the
 * stored relations for all the orders in one bulk query and adds each one whose parent and child
 * are both in the given list and whose pair is not already present. Results are appended to the
 * caller's list, which is never cleared.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        private void GetAllRelationsRecursive(List<IManufacturingOrder> mors, ref List<IManufacturingRelations> allRelatedRelations)
        {
            // Only orders with a positive U_ParentMorDocEntry get a relation here. For example,
            // order 120 with parent 100 yields parent 100, child 120, both line numbers 0 and type
            // "HR". This pass does not check for duplicates.
            foreach (var mor in mors.Where(x => x.U_ParentMorDocEntry > 0).ToList())
            {
                var relation = (IManufacturingRelations)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingRelations);
                relation.U_ItemCode = "";
                relation.U_Revision = "";
                relation.U_Quantity = 0;
                relation.U_ParentDocEntry = mor.U_ParentMorDocEntry;
                relation.U_ParentLineNum = 0;
                relation.U_ChildDocEntry = mor.DocEntry;
                relation.U_ChildLineNum = 0;
                relation.U_ChildType = "HR";
                allRelatedRelations.Add(relation);
            }
            using (var rs = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetAllRelationsBulk("", mors.Select(x => x.DocEntry).ToList()))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    // An empty field becomes 0, and the filter below then rejects that row.
                    int parentDocEntry = !string.IsNullOrEmpty(rs.Fields.Item("U_ParentDocEntry").Value.ToString()) ? rs.Fields.Item("U_ParentDocEntry").Value : 0;
                    int childDocEntry = !string.IsNullOrEmpty(rs.Fields.Item("U_ChildDocEntry").Value.ToString()) ? rs.Fields.Item("U_ChildDocEntry").Value : 0;
                    // A row is kept only if both ends are nonzero, the same parent/child pair is
                    // not already listed (including pairs from the first pass), and both ends are
                    // among the given orders. For example, a stored row 100→130 is dropped when
                    // 130 is not in mors.
                    if (parentDocEntry != 0 && childDocEntry != 0 && !allRelatedRelations.Any(a => a.U_ChildDocEntry == childDocEntry && a.U_ParentDocEntry == parentDocEntry) && mors.Any(x => x.DocEntry == parentDocEntry) && mors.Any(x => x.DocEntry == childDocEntry))
                    {
                        var relation = (IManufacturingRelations)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingRelations);
                        relation.U_ItemCode = rs.Fields.Item("U_ItemCode").Value;
                        relation.U_Revision = rs.Fields.Item("U_Revision").Value;
                        relation.U_Quantity = rs.Fields.Item("U_Quantity").Value;
                        relation.U_ParentDocEntry = parentDocEntry;
                        relation.U_ParentLineNum = rs.Fields.Item("U_ParentLineNum").Value;
                        relation.U_ChildDocEntry = childDocEntry;
                        relation.U_ChildLineNum = rs.Fields.Item("U_ChildLineNum").Value;
                        relation.U_ChildType = rs.Fields.Item("U_ChildType").Value;
                        allRelatedRelations.Add(relation);
                    }
                    // The cursor advances whether or not the row was kept; without this the loop
                    // would reread the first row.
                    rs.MoveNext();
                }
            }

        }
    }
}
