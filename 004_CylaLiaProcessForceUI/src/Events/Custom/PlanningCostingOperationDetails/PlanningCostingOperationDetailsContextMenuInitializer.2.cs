/*
 * Hands right-clicks on one form type to a context menu manager: before the menu opens it runs the
 * manager's before step and then its final menu setup, and afterwards its after step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{

    [EnableEvent(FormType)]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        private const string FormType = "DORBEFEN_PLCOPERDTLS";

        public PlanningCostingOperationDetailsContextMenuInitializer() : base()
        {
            // Every right-click on a matching form goes through this one manager instance.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form _sboObject = eventInfo.CurrentForm;
            // This is an ordinal, case-sensitive match, so right-clicks on any other form type do
            // nothing here.
            if (_sboObject.TypeEx.Equals(FormType))
            {
                // The before step runs first, and the final menu setup follows it.
                _contextMenuManager.BeforeRightClickEx(_sboObject, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(_sboObject);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form _sboObject = eventInfo.CurrentForm;
            if (_sboObject.TypeEx.Equals(FormType))
            {
                _contextMenuManager.AfterRightClickEx(_sboObject);
            }
        }
    }
}
