/*
 * Builds the right-click menu for forms of extended type "1474000005". Before the menu opens, the
 * context-menu manager prepares the form. The static matrix collection is set up on first use, and
 * matrix entries for the form type are added through the manager's CreationManager. The manager
 * then finishes the menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Enums;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using PostSharp.Reflection;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryOpeningBalance
{
    [EnableEvent("1474000005")]
    internal class InventoryOpeningBalanceContextMenuInitializer : ApplicationRightClickEvent
    {
        public InventoryOpeningBalanceContextMenuInitializer()
        {
            // Created once per handler instance and reused on every right click.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000005")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                // The collection is static, so only the first right click that finds it
                // uninitialized builds it.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                // Called after the matrix entries above have been added through CreationManager.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "1474000005")
            {
                Form form = eventInfo.CurrentForm;
            }
        }
    }
}
