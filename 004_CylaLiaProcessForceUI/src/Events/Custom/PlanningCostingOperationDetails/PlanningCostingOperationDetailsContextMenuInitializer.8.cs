/*
 * Routes right clicks on the planning costing operation details form to one ContextMenuManager.
 * Before the menu opens, it calls the manager's before step and then its final initialize step, in
 * that order. After the click, it calls only the manager's after step. Right clicks on any other
 * form type are ignored.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Errors;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Helpers.ChooseFromList;
using CylaLia.ProcessForce.UI.Forms.SearchForms.CustomForms;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Validations.Validators.UserDefined.ResourceApproval;
using CylaLia.ProcessForce.UI.Forms.Helpers.SaveTerminologyForm;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Models.Repositories;
using CylaLia.ProcessForce.Query;
using CylaLia.ProcessForce.UI.Infrastructure;
using CylaLia.ProcessForce.API.Conditions;
using CylaLia.ProcessForce.UI.Events.Base.Conditions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_PLCOPERDTLS" form type, the same value the type checks
    /// below compare against.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public PlanningCostingOperationDetailsContextMenuInitializer()
            : base()
        {
            // One manager is built per handler instance and shared by both right click hooks, so
            // any state it keeps between the before and after steps stays with this instance.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            // The type is read from the event's current form, not from the formTypeEx parameter;
            // string Equals here is ordinal and case-sensitive.
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // The third argument is passed as null, and this call must come before
                // FinalInitializeMenu on the same form.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // Only the after step runs here; the menu is not initialized again.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
