/*
 * Handles item events for form type "63": HandleEvent lets through only events whose FormTypeEx
 * equals "63", and the data-load, picker-click, grid-sort and every-event overrides have empty
 * bodies, so they add no behaviour.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Bubbling;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Base;
using CylaLia.ProcessForce.CostAccounting;
using CylaLia.ProcessForce.Data;
using CylaLia.ProcessForce.Extensions;
using CylaLia.ProcessForce.UI.ModalForms.SearchForms;
using SAPbouiCOM;
using System.Data.OleDb;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is exact and case-sensitive, so any other form type, including null
            // or an empty string, returns false.
            return (itemEvent.FormTypeEx == "63");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
