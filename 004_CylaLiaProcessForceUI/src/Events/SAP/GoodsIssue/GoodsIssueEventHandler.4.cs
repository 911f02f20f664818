/*
 * Reacts to item events on form type "720": once such a form has loaded, it updates it from an XML
 * form definition under the GoodsIssue folder through FormUpdater.UpdateFormEx. HandleEvent
 * accepts an event only when its FormTypeEx is "720", the same type string named in the
 * EnableEvent attribute and passed to the updater. The after-validate and choose-from-list
 * overrides have empty bodies, so those events run no code of their own here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Application;
using CylaLia.Core.Forms;

using CylaLia.Core.DI.Database.QueryManagers;
using CylaLia.Core.Base;
using CylaLia.Core.Common;
using CylaLia.Core.Common.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Forms.Actions;
using CylaLia.Core.Forms.Attributes;
using CylaLia.Core.Forms.Events;
using CylaLia.Core.Forms.References;
using CylaLia.Core.Services;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.PaneManagement;
using CylaLia.Core.UI.Taskbar;
using CylaLia.Core.Messages;
using System.Windows.Forms;
using CylaLia.Core.DI;
using CylaLia.Core.SAPWrappers.Services;
using CylaLia.Core.SAPWrappers.Document;
using CylaLia.Core.BaseForms.Menus;
using CylaLia.Core.DI.Database.QueryManagers.Collections;
using CylaLia.ProcessForce.API.AddOnIntegration;
using CylaLia.Core.DI.Database.QueryManagers.Criteria;
using CylaLia.ProcessForce.DirectAccess;
using CylaLia.Core.Helpers;
using CylaLia.Core.DI.CompanyService;

using Microsoft.Win32;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Helpers.SAP;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.DI.Database.QueryManagers.Operators;
using CylaLia.Core.SAPWrappers.Modules.InventoryGenExitService;
using CylaLia.ProcessForce.DirectAccess.DI2PF;
using CylaLia.Core.SAPWrappers.Services.InventoryGenEntries;
using CylaLia.ProcessForce.Models.PropertyChangeHandlers;
using CylaLia.ProcessForce.Models.PricesManagement;
using CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue.Helpers;
using CylaLia.ProcessForce.Models.Managers;
using CylaLia.ProcessForce.UI.Events.DI.Abstract;
using CylaLia.ProcessForce.UI.Events.DI.ValidateEvents.OrderLineAll;
using CylaLia.Core.Forms.Implementation;
using CylaLia.ProcessForce.Models.LogicPatterns.ActionsControllers;
using CylaLia.ProcessForce.Models.Implementation.Production;
using CylaLia.ProcessForce.Models.Implementation.Production.Materials;
using CylaLia.ProcessForce.Models.Implementation.Production.Operations;
using CylaLia.ProcessForce.Models.CompletionTIssueTInventory;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    /// <summary>
    /// The string "720" appears here, in HandleEvent and in the UpdateFormEx call, and changing one
    /// without the others would make them disagree about which form this class serves.
    /// </summary>
    [EnableEvent("720")]
    class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler() { }
        override public void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        override public void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Passes the loaded form along with its type, the path to the XML definition and the
            // section name "GoodsIssue". Running after load means the form already exists when the
            // updater changes it.
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }

        override public void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The == string comparison is exact and case-sensitive, so a FormTypeEx of "720"
            // returns true and any other value, including null, returns false.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
