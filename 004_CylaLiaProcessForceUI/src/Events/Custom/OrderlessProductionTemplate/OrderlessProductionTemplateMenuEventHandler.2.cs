/*
 * Context-menu handling for the orderless production template form. The initializer builds the
 * right-click menu, but only when the form is not in view mode. The click handler sends add-row
 * and delete-row choices to MatrixContextMenuManager with a fresh template object, then disposes
 * of that menu. For menu UIDs "1281" and "1282", the form is stored before the click and focus is
 * moved to the code field after it, so the before handler must run first. UDO errors raised while
 * handling a click are shown on the status bar.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Tools;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.UI.Tools;
    using CylaLia.Core.UI.Attributes;
    using Events = CylaLia.ProcessForce.UI.Events;


    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal class OrderlessProductionTemplateMenuEventhandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Stores the form in the inherited mForm field, which the after-click handler uses for
            // focus.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The manager works out from the event whether this click was an add-row, a
                // delete-row or something else.
                switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                {
                    case MatrixContextMenuManager.ContextMenuEventType.AddRow:
                        {
                            IOrderlessProductionTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OlProdTepl);
                            MatrixContextMenuManager.AddRow(menuEvent, udo);
                            // The context menu is disposed of once the row action is done, so the
                            // next right-click builds it again.
                            MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        }
                        break;
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        {
                            IOrderlessProductionTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OlProdTepl) as IOrderlessProductionTemplate;
                            MatrixContextMenuManager.DeleteRow(menuEvent, udo);
                            MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        }
                        break;
                    default:
                        // mForm is the form saved in the before-click handler, and it is only set
                        // for these two UIDs.
                        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                            FormTools.SetFocusOnEditTextItem(mForm, "codeEdt");
                        break;
                }
            }
            catch (UDOException ex)
            {
                // Only UDOException is caught and shown; any other exception propagates.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
    }

    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal class OrderlessProductionTemplateMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// One manager is created per initializer and reused across right-clicks, and both the
        /// before and after handlers use it.
        /// </summary>
        private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        public OrderlessProductionTemplateMenuInitializer()
        {
            _contextMenuManager = new CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Right-clicks on other form types are ignored, although the attribute already limits
            // the handler to this form type.
            if (!formTypeEx.Equals("DORBEFEN_OlProdTepl"))
                return;
            var form = eventInfo.CurrentForm;
            // In view mode no custom entries are added, so rows cannot be added or deleted there.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                // The shared matrix collection is set up on the first right-click only, before
                // menu entries are built from it.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                // Entries are added through the manager's CreationManager and then finished by
                // FinalInitializeMenu, so these calls must stay in this order.
                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                _contextMenuManager.FinalInitializeMenu(form);

            }
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Runs for any form type and in any mode, and hands the form back to the manager after
            // the click.
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }
    }
}
