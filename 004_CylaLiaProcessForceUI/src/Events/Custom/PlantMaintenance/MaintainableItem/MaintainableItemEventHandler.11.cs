/*
 * Supplies predicates for selecting aspect rows and aspect point rows, each comparing a row
 * against values held on its filter instance, so those values must be set before the predicate is
 * applied.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UDO;
using CylaLia.Core.UDO.Bridge;
using System;
using System.Linq.Expressions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.OperationExecutionBase;
using TimeSpan = System.TimeSpan;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ResourceMalfunction;
using CylaLia.ProcessForce.API.Master.PlantMaintenance;
using CylaLia.ProcessForce.AddOn.Resources;
using static CylaLia.Core.DocumentNumbering.DocumentNumberingDataProvider;
using CylaLia.ProcessForce.API.Documents.Work;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    partial class MaintainableItemEventHandler : ApplicationItemEvent
    {
        private sealed partial class AspectFilters
        {
            internal bool IsAspectPrefixMatch(IAspect x)
            {
                // The fill check comes first, so the prefix comparison only runs on rows it
                // accepts; with prefix "PU", "PUMP01" matches but "pu01" does not, since
                // StartsWith is case-sensitive.
                return x.IsRowFilled() && x.U_Aspect.StartsWith(initialValue);
            }
        }

        private sealed partial class AspectPointFilter
        {
            internal bool IsAspectPointMatch(IAspectPoint x)
            {
                // With aspect A1 and point P5 current, a row A2/P5 matches, while A1/P5 (same
                // aspect) and A2/P6 do not.
                return x.IsRowFilled() && x.U_Aspect != currentAspect && x.U_PointId == currentPointId;
            }
        }
    }
}
