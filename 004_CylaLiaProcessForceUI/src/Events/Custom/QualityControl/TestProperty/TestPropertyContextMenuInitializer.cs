/*
 * Builds the right-click menu for "DORBEFEN_TestPrp" forms through one ContextMenuManager owned by
 * this initializer. Before the menu opens it prepares the manager, adds matrix row entries when
 * the click is on "tstWrdMtx", adds business partner relations entries unless the form is in view
 * or find mode, and then finalizes the menu. After the click it lets the same manager run its
 * after-step. TestPropertyContextMenuEventHandler handles the clicks on these entries.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public TestPropertyContextMenuInitializer()
        {
            // One manager serves every right click on this instance, so the before and after calls
            // always reach the same object.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Events from any other form type are ignored.
            if ("DORBEFEN_TestPrp" == formTypeEx)
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                if ((eventInfo.ItemUID == "tstWrdMtx"))
                {
                    // The shared matrix collection is built lazily, on the first right click on
                    // the matrix.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                // View and find mode get no relations entries.
                if (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_TestPrp", _contextMenuManager.CreationManager);
                }


                // Runs after every entry has been added through CreationManager.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if ("DORBEFEN_TestPrp" == formTypeEx)
            {
                var form = eventInfo.CurrentForm;
                // Pairs with BeforeRightClickEx on the same manager and form.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
