/*
 * Receives form events through the ApplicationItemEvent base class and overrides five of its
 * before-event hooks with empty bodies. None of these overrides calls the base implementation, so
 * whatever the base class does in those hooks is skipped for this handler. None of them reads or
 * changes the event that is passed by reference.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.InternalEventMessages;
using CylaLia.ProcessForce.API;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Documents.Custom.ProductionOrder;
using CylaLia.ProcessForce.API.Global.Custom.ProductionOrder;
using System.Windows.Forms;
using CylaLia.Core.SAP;
using CylaLia.ProcessForce.API.Global.Custom.ProductionOrder.Components;
using CylaLia.Core.UI.Events.Delegates;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Events.EventArgs;
using UserObjects;
using CylaLia.Core.UI.Extension.SBO;
using CylaLia.ProcessForce.OrderCosting;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.CostAccounting;
using CostSettings = CylaLia.ProcessForce.CostAccounting.Components.CostSettings;
using CylaLia.ProcessForce.CostAccounting.DI;
using CylaLia.ProcessForce.CostAccounting.UserObjects;
using System.Net.Http;
using System.Net.Http.Headers;
using CylaLia.ProcessForce.API.Core.Custom;
using CylaLia.ProcessForce.API.Global.Custom.ProductionOrder.Date;
using CylaLia.ProcessForce.UI.Configuration;
using CylaLia.ProcessForce.API.Global.Custom.ProductionOrder.Resources;
using CylaLia.ProcessForce.API.Global.Custom.ProductionOrder.Warehouse;
using CylaLia.ProcessForce.API.Documents.Service;
using CylaLia.ProcessForce.API.Global.Custom.ProductionOrder.Service;
using CylaLia.ProcessForce.API.Global.Custom.OperationRouteDefinition;
using CylaLia.ProcessForce.Scheduling.BusinessLogic.Gantt;
using CylaLia.ProcessForce.UI.Costs;
using CylaLia.ProcessForce.CostAccounting.HandlingUnits;
using CylaLia.ProcessForce.CalendarControl;
using CylaLia.ProcessForce.UI.Events.Delegates;
using CylaLia.ProcessForce.UI.Events.ItemEvents;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.UI.BaseForms.ProductionOrder.FormControls;
using CylaLia.ProcessForce.UI.MenuManagement.VisibilityMenagers;
using CylaLia.ProcessForce.UI.Forms.ItemViews.Commands;
using CylaLia.ProcessForce.UI.Forms.ItemViews.EventsHandlers;
using CylaLia.ProcessForce.API.Core.Consts;
using CylaLia.ProcessForce.UI.Events.ItemEvents.Form;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp Log aspect wraps the methods of this class, so calls to these empty handlers
    /// can still show up in diagnostic logs.
    /// </summary>
    [Log(AttributePriority = 5)]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The empty body leaves itemEvent exactly as it arrived, so deactivation continues without
        /// any influence from this handler.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Because nothing here touches itemEvent, this handler cannot stop a form from closing.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Resizing gets no layout work from this handler, and none runs from the base hook either.
        /// </summary>
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Key presses pass through unchanged, and no key is intercepted here.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Menu highlighting is left to other handlers or to the application's default behaviour.
        /// </summary>
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
