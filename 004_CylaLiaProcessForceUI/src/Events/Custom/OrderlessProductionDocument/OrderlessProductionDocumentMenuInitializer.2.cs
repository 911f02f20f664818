/*
 * Builds the context menu for the orderless production form when the user right-clicks it. Before
 * the click is handled, and only for this form type outside view mode, the shared matrix
 * collection is set up once and the menu entries for the form type are created through the
 * manager's CreationManager. The menu is then finalized. After the click, the manager's after-step
 * runs on every call, whatever the form type or mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using CylaLia.Core.ModuleManagement;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentMenuInitializer : ApplicationRightClickEvent
    {
        public OrderlessProductionDocumentMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager();
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx.Equals("DORBEFEN_OlProd"))
            {
                Form form = eventInfo.CurrentForm;
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                    // The flag is read through the MatrixContextMenuManager type, so it is shared
                    // by every caller of that type and the collection is set up only the first
                    // time.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }
    }
}
