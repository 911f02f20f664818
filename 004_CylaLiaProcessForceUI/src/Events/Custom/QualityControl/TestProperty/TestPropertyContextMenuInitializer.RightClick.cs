/*
 * Builds the right-click context menu for the DORBEFEN_TestPrp form and ignores every other form
 * type. Before the menu opens, the manager is prepared for the form. Matrix row entries are added
 * only when the click is on the tstWrdMtx matrix, and business partner relation entries are added
 * except in view and find mode. The menu is then finalized. After the right-click, the manager's
 * after-step runs for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public TestPropertyContextMenuInitializer()
            :base()
        {
            // Every right-click on this form reuses the one manager created here.
            _contextMenuManager = new ContextMenuManager(false);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_TestPrp")
                {
                    var form = eventInfo.CurrentForm;
                    // BeforeRightClickEx must run before entries are added through
                    // CreationManager, and FinalInitializeMenu must come after all of them.
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    if (eventInfo.ItemUID == "tstWrdMtx")
                    {
                        // The matrix collection is set up only once, the first time it is needed,
                        // and later clicks reuse it.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }

                    // In view or find mode the business partner relation entries are left out, so
                    // they appear only in the other form modes.
                    if (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE && eventInfo.CurrentForm.Mode != BoFormMode.fm_FIND_MODE)
                    {
                        BusinessPartnerRelationsForm.InitContextMenu("DORBEFEN_TestPrp", _contextMenuManager.CreationManager, null);
                    }


                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {}
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_TestPrp")
                {
                    var form = eventInfo.CurrentForm;

                    // Passing the same form gives the manager's after-step the state that
                    // BeforeRightClickEx set up.
                    _contextMenuManager.AfterRightClickEx(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
