/*
 * Builds the right-click context menu for DORBEFEN_QualityPlan forms. Before the menu opens, the
 * shared context menu manager prepares it. Matrix entries are added when the click is on
 * QPLinesMtx, and duplication entries when the form is in OK or update mode; then the menu is
 * finalized. After the click, the same manager's after-step runs for the form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    using API.Extension;

    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Extensions;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_QualityPlan")]
    internal class QualityPlanContextMenuInitializer : ApplicationRightClickEvent
    {
        public QualityPlanContextMenuInitializer()
        {
            // Both the before and after handlers use this one manager instance.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Events from other form types are ignored.
            if (formTypeEx != "DORBEFEN_QualityPlan")
                return;

            ConnectionHolder.Application.Menus.Item("1280");
            var form = eventInfo.CurrentForm;
            _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

            if (eventInfo.ItemUID == "QPLinesMtx")
            {
                // The matrix collection is built only once, on the first right-click of the
                // matrix.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
            }

            // Add and find modes get no duplication entries.
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                FormDataDuplicator.InitializeEx(form, _contextMenuManager.CreationManager);
            }

            // This runs last, after every entry has been registered through CreationManager.
            _contextMenuManager.FinalInitializeMenu(form);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != "DORBEFEN_QualityPlan")
                return;

            var form = eventInfo.CurrentForm;
            _contextMenuManager.AfterRightClickEx(form);
        }
    }
}
