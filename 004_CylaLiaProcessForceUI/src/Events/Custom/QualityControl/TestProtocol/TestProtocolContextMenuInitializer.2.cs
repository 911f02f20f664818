/*
 * Builds the right-click menu of the test protocol form around one ContextMenuManager per handler
 * instance. Before the click, BeforeRightClickEx starts the menu, entries are then added through
 * its CreationManager, and FinalInitializeMenu closes it. After the click, AfterRightClickEx runs
 * on the same form. Which entries appear depends on the clicked item and the form mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.FormTemplates;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    class TestProtocolContextMenuInitializer : ApplicationRightClickEvent
    {
        public TestProtocolContextMenuInitializer():base()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TestPrcl")
            {
                var parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                
                if (eventInfo.ItemUID == "tprPrpMtx" ||
                 eventInfo.ItemUID == "tprIPrMtx" || eventInfo.ItemUID == "tprRscMtx" || eventInfo.ItemUID == "tprItmMtx" || eventInfo.ItemUID == "tprAttMtx")
                {
                    // The shared matrix collection is set up once, on the first right-click over
                    // any of these five matrices.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);
                }

                if (eventInfo.ItemUID == "tprPrpMtx" ||
                 eventInfo.ItemUID == "tprIPrMtx")
                {
                    // Business partner relation entries for the two property matrices are offered
                    // only when the form is in neither view mode nor mode 0, and the clicked row
                    // is passed along.
                    if (eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != 0)
                    {
                        BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_TestPrcl", eventInfo.ItemUID, this._contextMenuManager.CreationManager, eventInfo.Row);
                    }
                }
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    // Duplication entries are added only while the form is in OK or update mode.
                    FormDataDuplicator.InitializeEx(form, _contextMenuManager.CreationManager);
                }
                // This call must come after every entry has been added to CreationManager.
                this._contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TestPrcl")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
