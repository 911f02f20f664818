/*
 * Handles right-clicks for the same event key as the "Duplicate" menu handler. Both of its hooks
 * have empty bodies, so no context-menu entries are added or removed here.
 */
using SAPLogManagement;


using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Forms;
using CylaLia.Core.Forms.Types;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Forms;

using SAPbobsCOM;
using SAPbouiCOM;

using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using CylaLia.ProcessForce.API.Menus;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Native.DI;

using CylaLia.Core.UI.Events.ApplicationEvents.ContextMenu;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    /// <summary>
    /// This key ties the class to the same event registration as the menu handler.
    /// </summary>
    [EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// This hook is empty, so right-click handling carries on unchanged after the menu opens.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
