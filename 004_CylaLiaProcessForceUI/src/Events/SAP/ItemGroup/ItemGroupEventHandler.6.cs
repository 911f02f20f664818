/*
 * Forwards five before-phase item events (right click, menu click, and form data add, update and
 * delete) to ApplicationItemEvent. Each override passes the form ID and event unchanged, so the
 * result is entirely the base class's.
 */
using CylaLia.Core.Common.Data;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Grid;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ForceServer;
using CylaLia.ProcessForce.MD.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.GridTable;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.ProcessForce.AddOn.Grid;
using CylaLia.ProcessForce.AddOn.Grid.Base;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The ref parameter lets any change the base makes to itemEvent reach the caller, as in
        /// every handler below.
        /// </summary>
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Add, update and delete forward identically, so this class sets no condition of its own
        /// on form data changes.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
        }

    }
}
