/*
 * Hooks the right-click events of form type "65211", but both overrides have empty try blocks. A
 * right-click therefore passes through before and after without any change, and this class adds no
 * menu entries.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Menu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Logging is turned off for the empty constructor.
        /// </summary>
        [Log(AttributeExclude = true)]
        public ProductionOrderContextMenuInitializer()
        {
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The body is empty, so nothing is registered and the event is never cancelled here.
            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
