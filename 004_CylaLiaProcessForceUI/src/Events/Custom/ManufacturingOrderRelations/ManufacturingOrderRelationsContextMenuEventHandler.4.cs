/*
 * Decides whether a context menu rule applies to one row of a manufacturing order relations grid.
 * It looks up the advanced relation for the row's child document entry, line number and type. It
 * then returns true only when that relation's child, parent, item code and revision fields all
 * match the row's values.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Logger.Library;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Forms.ManufacturingOrder;
using CylaLia.ProcessForce.Native;
using CylaLia.ProcessForce.UI.Resources;
using System;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRelations
{
    [EnableEvent("DORBEFEN_MORRel")]
    partial class ManufacturingOrderRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override bool ContextMenuRule(Neo.Application.containerControlIDs.MenuContainerControl preData, data_Table data, int row, ref System.Collections.ArrayList items)
        {
            // ChildEntry and ChildLineNum are cast straight to int, so those cells must hold boxed
            // ints or the cast throws. ChildType is passed through uncast.
            var relationPackage = ManufacturingOrderService.GetInstance().GetAdvancedRelationsForManufacturingOrder((int)data.GetValue("ChildEntry", row), (int)data.GetValue("ChildLineNum", row), data.GetValue("ChildType", row));

            Func<ManufacturingAdvancedRelationsModel.RelationPackage, bool> matchesRelation = package =>
                package.relation.U_ChildDocEntry == data.GetValue("ChildEntry", row) &&
                package.relation.U_ChildLineNum == data.GetValue("ChildLineNum", row) &&
                object.Equals(package.relation.U_ChildType, data.GetValue("ChildType", row)) &&
                object.Equals(package.relation.U_ParentDocEntry, data.GetValue("ParentEntry", row)) &&
                object.Equals(package.relation.U_ParentLineNum, data.GetValue("ParentLineNum", row)) &&
                object.Equals(package.relation.U_ItemCode, data.GetValue("ItemCode", row)) &&
                object.Equals(package.relation.U_Revision, data.GetValue("Revision", row));

            // The items list is left unchanged, so the rule result depends only on this match.
            return matchesRelation(relationPackage);
        }
    }
}
