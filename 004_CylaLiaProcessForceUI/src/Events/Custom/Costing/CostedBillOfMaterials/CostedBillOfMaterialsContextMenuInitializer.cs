/*
 * Builds the right-click menu for the same form type, adding one "ShowStatic" entry that is
 * enabled according to the form's "CalcType" value. The menu manager is created once per handler
 * instance, with the standard entries turned off. Before each right-click it is prepared and
 * finalized for the clicked form, and after the click it is told to finish. Clicks on the entry
 * are handled by the context-menu event handler, which matches the same "ShowStatic" ID.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterials
{
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

    [EnableEvent("DORBEFEN_CstdBlMts")]
    class CostedBillOfMaterialsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Kept for the life of this instance, so its item list is built once in the constructor
        /// and reused for every right-click.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        public CostedBillOfMaterialsContextMenuInitializer()
        {
            // The item carries the "ShowStatic" ID, a resource key for its text and the delegate
            // that decides on each right-click whether it is enabled.
            _contextMenuManager = new ContextMenuManager(isStandardContextMenuEnabled: false);
            _contextMenuManager.Add(
                new ContextMenuItem("ShowStatic",
                    "DORBEFEN_CostedBillOfMaterials_ShowStaticInformationContextMenu",
                    ContextMenuType.String, ContextMenuItemType.Static,
                    isEnabledDelegate: this.CanStaticCalculationInformationFormBeDisplayed),
                1);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only right-clicks from this form type reach the manager; any other form passes
                // through untouched.
                if (formTypeEx == "DORBEFEN_CstdBlMts")
                {
                    var form = eventInfo.CurrentForm;
                    // The manager is first prepared with the clicked form and event info, and
                    // FinalInitializeMenu then completes the menu for that same form.
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_CstdBlMts")
                {
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false when CalcType is null, empty or "D", and true for any other value: ""
        /// gives false, while "S" gives true. The data source objects are released in finally
        /// whether or not reading ValueEx throws.
        /// </summary>
        private bool CanStaticCalculationInformationFormBeDisplayed(SAPbouiCOM.Form form,
            ref IUDOBean udo,
            PContextMenuInfo eventInfo)
        {
            var currentSources = form.DataSources;
            var userdatasourceLists = currentSources.UserDataSources;

            var calculationTypeUserDataSouce = userdatasourceLists.Item("CalcType");
            try
            {
                var calcType = calculationTypeUserDataSouce.ValueEx;
                if (string.IsNullOrEmpty(calcType) || calcType == "D")
                    return false;

                return true;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(calculationTypeUserDataSouce);
                Core.DI.Tools.Memory.ReleaseComObject(userdatasourceLists);
                Core.DI.Tools.Memory.ReleaseComObject(currentSources);
            }
        }
    }
}
