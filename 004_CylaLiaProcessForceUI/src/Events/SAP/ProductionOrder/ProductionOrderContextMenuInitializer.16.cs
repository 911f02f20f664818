/*
 * Registers right-click handling for forms of type 65211 through ApplicationRightClickEvent.
 * Neither the before nor the after override has statements that act on the event, so a right-click
 * on these forms goes ahead with no change to state or to the bubble flag.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.AddOn.Resources.Translations.UI;
using CylaLia.ProcessForce.Scheduling.Manager.Noget;
using SAPbouiCOM;
using System;
using System.Windows.Forms;
using IDataService = CylaLia.ProcessForce.Scheduling.Manager.DataService.IDataService;
using CylaLia.ProcessForce.Scheduling.Manager.OrderManager;
using CylaLia.ProcessForce.Scheduling.Resources.Translations;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.Scheduling.Database.Constants;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }
        #region OnRightClickAfter
        /// <summary>
        /// Receives the same eventInfo and formTypeEx as the before handler, yet reads neither of
        /// them.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
           
        }
        #endregion
    }
}
