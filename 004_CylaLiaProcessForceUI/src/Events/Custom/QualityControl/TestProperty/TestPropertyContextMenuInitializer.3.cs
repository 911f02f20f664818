/*
 * Builds the right-click menu for the same form type. Before the menu opens, the shared manager is
 * prepared, and matrix row entries are added when the click is on "tstWrdMtx". Business partner
 * relation entries are added unless the form is in view or find mode, and then the menu is
 * finalized. After the click, the manager's after step runs. Both handlers ignore every other form
 * type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_TestPrp")]

    class TestPropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Each instance gets its own manager, which both handlers share, so the after step works
        /// on the menu that was built before the click.
        /// </summary>
        public TestPropertyContextMenuInitializer() => _contextMenuManager = new ContextMenuManager( false );

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_TestPrp")
                {
                    var mForm = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(mForm, eventInfo);
                    if (eventInfo.ItemUID == "tstWrdMtx")
                    {
                        // The matrix collection is set up lazily, on the first right-click over
                        // the matrix, and is skipped once it has been initialized.
                        if (!CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }
                    // Relation entries are registered only when the form is in neither view mode
                    // nor find mode.
                    if (eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.InitContextMenu(  formTypeEx, _contextMenuManager.CreationManager );
                    // This runs last, after every entry for this click has been registered with
                    // the creation manager.
                    _contextMenuManager.FinalInitializeMenu(mForm);
                }
            }
            catch { throw; }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_TestPrp")
                {
                    var mForm = eventInfo.CurrentForm;
                    // This is the counterpart of BeforeRightClickEx and runs for the same form
                    // type on the same shared manager.
                    _contextMenuManager.AfterRightClickEx(mForm);
                }
            }
            catch { throw; }
        }
    }
}
