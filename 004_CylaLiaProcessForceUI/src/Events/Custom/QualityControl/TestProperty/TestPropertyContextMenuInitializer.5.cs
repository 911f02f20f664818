/*
 * Builds the right-click menu for the DORBEFEN_TestPrp form through the ContextMenuManager this
 * instance creates. Before the click it prepares the menu and adds matrix row entries when
 * tstWrdMtx is the clicked item. It adds business partner relation entries unless the form is in
 * view or find mode, and then finalizes the menu. After the click, the same manager receives
 * AfterRightClickEx for the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public TestPropertyContextMenuInitializer()
        {
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TestPrp")
            {
                var form = eventInfo.CurrentForm;
                this._contextMenuManager.BeforeRightClickEx(form, eventInfo);
                if (eventInfo.ItemUID == "tstWrdMtx")
                {
                    // The matrix collection is initialized the first time tstWrdMtx is
                    // right-clicked, when IsMatrixCollectionInitialized is still false, and is
                    // reused on later clicks.
                    if(!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, this._contextMenuManager.CreationManager);
                }
                // Relation entries are left out in view and find mode; every other form mode gets
                // them.
                if (eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_TestPrp", this._contextMenuManager.CreationManager);
                }
                // Runs after all entries have been added, so it sees the complete menu.
                this._contextMenuManager.FinalInitializeMenu(form);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_TestPrp")
            {
                var form = eventInfo.CurrentForm;
                this._contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
