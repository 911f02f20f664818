/*
 * Decides whether a relation package corresponds to one row of a UI data table by comparing seven
 * relation fields with that row's columns.
 */
using static CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingAdvancedRelationsModel;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    partial class ManufacturingOrderRelationsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Callers set the table and row position before calling IsMatch, and the matcher reads
        /// both again on each call.
        /// </summary>
        private sealed class RelationRowMatcher
        {
            internal SAPbouiCOM.DataTable data;
            internal int rowIndex;

            internal bool IsMatch(RelationPackage package)
            {
                // All seven comparisons must hold, and evaluation stops at the first field that
                // differs, so later columns are not read.
                return package.relation.U_ItemCode == data.GetValue("ItemCode", rowIndex)
                    && package.relation.U_Revision == data.GetValue("Revision", rowIndex)
                    && package.relation.U_ParentDocEntry == data.GetValue("ParentEntry", rowIndex)
                    && package.relation.U_ParentLineNum == data.GetValue("ParentLineNum", rowIndex)
                    && package.relation.U_ChildDocEntry == data.GetValue("ChildEntry", rowIndex)
                    && package.relation.U_ChildLineNum == data.GetValue("ChildLineNum", rowIndex)
                    && package.relation.U_ChildType == data.GetValue("ChildType", rowIndex);
            }
        }
    }
}
