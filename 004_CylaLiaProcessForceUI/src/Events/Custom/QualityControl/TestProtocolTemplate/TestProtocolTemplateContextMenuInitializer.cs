/*
 * Builds the right-click menu for forms of type "DORBEFEN_TestTempl". The constructor registers a
 * static duplicate entry once. Before each right click, the shared _contextMenuManager is
 * prepared, entries are added when the click is on the "tptPrpMtx" matrix, and the menu is
 * finalized. After the click, the same manager is handed the form again.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    class TestProtocolTemplateContextMenuInitializer : ApplicationRightClickEvent
    {
        public TestProtocolTemplateContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // The duplicate entry's enabled state comes from IsEnabled, which is checked against
            // the form's current mode.
            _contextMenuManager.Add(new ContextMenuItem("_duplicate", "DORBEFEN_DuplicateObjects", ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(this.IsEnabled), null));
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TestTempl")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                if (eventInfo.ItemUID == "tptPrpMtx")
                {
                    // The matrix collection is built on the first matrix right click and reused
                    // for later clicks.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }
                // Clicks on rows below 1, or on forms in view or find mode, get no relation
                // entries.
                if ((eventInfo.ItemUID == "tptPrpMtx" &&
                                eventInfo.Row >= 1 && eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE &&
                                eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE))

                {
                    BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_TestTempl", _contextMenuManager.CreationManager, eventInfo.Row);
                }


                // Runs after both optional branches, so whatever entries they added end up in the
                // final menu.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TestTempl")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }

        private bool IsEnabled(Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // A form in add or find mode returns false and every other mode returns true, so
            // update mode, for example, enables duplicating.
            return form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE;
        }
    }
}
