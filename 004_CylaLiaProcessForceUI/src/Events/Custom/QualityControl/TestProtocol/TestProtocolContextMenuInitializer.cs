/*
 * Builds the right-click context menu for forms of type "DORBEFEN_TestPrcl". Before the click, one
 * shared ContextMenuManager collects entries: matrix entries for five matrices, relation entries
 * for two of them, and a duplicate entry when a record is loaded. The menu is then finalized.
 * After the click, the same manager runs its after-step on that form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using Microsoft.Win32;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    partial class TestProtocolContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// One manager per initializer, so the before and after handlers work on the same instance.
        /// </summary>
        public TestProtocolContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager();
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Events from every other form type pass through without changes.
            if (formTypeEx == "DORBEFEN_TestPrcl")
            {
                ConnectionHolder.Application.Menus.Item("1280");
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                if (eventInfo.ItemUID == "tprPrpMtx" ||
                    eventInfo.ItemUID == "tprIPrMtx" ||
                    eventInfo.ItemUID == "tprRscMtx" ||
                    eventInfo.ItemUID == "tprItmMtx" ||
                    eventInfo.ItemUID == "tprAttMtx")
                {
                    // The static matrix collection is built lazily on the first matrix right-click
                    // and reused afterwards.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                if (eventInfo.ItemUID == "tprPrpMtx"
                    || eventInfo.ItemUID == "tprIPrMtx")
                {
                    // Relation entries are only offered when the form can be edited, so view and
                    // find mode are excluded.
                    if ((int)eventInfo.CurrentForm.Mode != (int)BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)  //repair for 68108
                    {
                        BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_TestPrcl", eventInfo.ItemUID,
                            _contextMenuManager.CreationManager, eventInfo.Row);
                    }

                }

                // OK and update mode mean the form shows an existing record, which is what the
                // duplicator copies.
                if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    FormDataDuplicator.InitializeEx(form, _contextMenuManager.CreationManager);
                }
                // Runs last, once every entry has been registered through CreationManager.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TestPrcl")
            {
                var form = eventInfo.CurrentForm;

                // After-step for the same form whose menu was built before the click.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
