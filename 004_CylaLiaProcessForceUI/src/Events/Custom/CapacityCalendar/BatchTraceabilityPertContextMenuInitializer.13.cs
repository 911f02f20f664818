/*
 * Before a right-click context menu opens on a DORBEFEN_BTPert form, the handler removes the
 * submenu entry whtThsCtx from the application menu with ID "1280" if that entry is present. The
 * after-right-click handler does nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.ProductRouting;
using CylaLia.ProcessForce.Gantt.Batch;
using CylaLia.ProcessForce.Gantt.Batch.GanttChart;
using CylaLia.ProcessForce.Gantt.Batch.Pert;
using CylaLia.ProcessForce.UI.Documents;
using CylaLia.ProcessForce.UI.Documents.ProductionOrder;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.IO.StatusBar;
using CylaLia.ProcessForce.Encodings;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    /// <summary>
    /// Only right-clicks on forms of type DORBEFEN_BTPert reach this handler, and the same type is
    /// checked again inside the method.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_BTPert")]
    internal class BatchTraceabilityPertContextMenuInitializer : ApplicationRightClickEvent
    {
    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            { 
                if (formTypeEx == "DORBEFEN_BTPert")
                {
                    var mainFormId = eventInfo.CurrentForm;
                    // The parent menu is looked up through the shared ConnectionHolder.Application
                    // on every right-click. Exists is checked before RemoveEx, so a right-click
                    // when the entry is already gone does nothing instead of removing a missing
                    // ID.
                    MenuItem parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                    //---RemoveMenu Item---

                    if (parentMenu.SubMenus.Exists("whtThsCtx"))
                        parentMenu.SubMenus.RemoveEx("whtThsCtx");
                }
            }
            catch (System.Exception ex)
            {
                // A bare throw rethrows with the original stack trace, so any failure reaches the
                // event framework unchanged.
                throw;
            }
        }
        /// <summary>
        /// The try block is empty, so nothing happens after the menu opens.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            { }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
