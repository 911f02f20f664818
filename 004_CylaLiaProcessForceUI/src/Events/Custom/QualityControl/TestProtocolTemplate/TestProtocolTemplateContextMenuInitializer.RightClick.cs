/*
 * Builds the right-click menu for the test protocol template form. The constructor registers a
 * static "_duplicate" item whose availability IsEnabled decides. OnRightClickBefore prepares the
 * manager for the form and adds the matrix row menu on the properties matrix. For a data row in an
 * editable mode it also adds the business partner relation menus, then finalizes the menu.
 * OnRightClickAfter lets the manager finish its work after the click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate
{
    [EnableEvent("DORBEFEN_TestTempl")]
    partial class TestProtocolTemplateContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        public TestProtocolTemplateContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // IsEnabled is passed as the delegate that decides, per form, whether the duplicate
            // item is available.
            _contextMenuManager.Add(new ContextMenuItem("_duplicate", "DORBEFEN_DuplicateObjects", ContextMenuType.String, ContextMenuItemType.Static, IsEnabled));
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TestTempl")
            {
                Form form = eventInfo.CurrentForm;

                _contextMenuManager.BeforeRightClickEx(form, eventInfo);

                if (eventInfo.ItemUID == "tptPrpMtx")
                {
                    // The shared matrix collection is set up once, on the first right-click on the
                    // properties matrix.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                // Row 0 is excluded so only data rows get the relation menus. View and find modes
                // are excluded as well.
                if (eventInfo.ItemUID == "tptPrpMtx" && eventInfo.Row >= 1 && eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_TestTempl", _contextMenuManager.CreationManager,
                        eventInfo.Row);
                }
                // Runs on every right-click on this form type, including clicks outside the
                // matrix, after all items have been added.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != "DORBEFEN_TestTempl")
                return;
            Form form = eventInfo.CurrentForm;

            _contextMenuManager.AfterRightClickEx(form);
        }

        /// <summary>
        /// Returns false in add mode and find mode and true in every other mode; only the form's
        /// mode is used.
        /// </summary>
        private bool IsEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE);
        }

    }
}
