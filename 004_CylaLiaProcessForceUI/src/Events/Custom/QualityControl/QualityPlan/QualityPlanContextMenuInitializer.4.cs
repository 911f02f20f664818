/*
 * Builds the right-click menu for the "DORBEFEN_QualityPlan" form through the SAP Business One UI
 * API. Before the menu opens, one context menu manager gathers entries: line entries when the
 * click hit the "QPLinesMtx" matrix, and duplication entries for forms in OK or update mode. It
 * then finalizes the menu. After the click, the same manager runs its follow-up step for that
 * form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Fabric.AbstractObjects;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.GUIUtils;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    internal class QualityPlanContextMenuInitializer : ApplicationRightClickEvent
    {
        public QualityPlanContextMenuInitializer()
        {
            // Created once per instance so that the before and after handlers work with the same
            // manager.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Events for other form types leave the menu untouched.
            if (formTypeEx == "DORBEFEN_QualityPlan")
            {
                ConnectionHolder.Application.Menus.Item("1280");

                var form = eventInfo.CurrentForm;

                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                if (eventInfo.ItemUID == "QPLinesMtx")
                {
                    // The matrix collection is set up on first use only, and this flag keeps later
                    // clicks from setting it up again.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                // Duplication entries appear only when the form shows an existing record, not in
                // other modes such as add or find.
                if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    FormDataDuplicator.InitializeEx(form, _contextMenuManager.CreationManager);
                }

                // Runs last so that it sees both the matrix entries and the duplication entries
                // added above.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_QualityPlan")
            {
                var form = eventInfo.CurrentForm;

                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
