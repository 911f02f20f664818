/*
 * Builds the right-click context menu for the resource property form. Every right-click on that
 * form goes through one ContextMenuManager, which the constructor creates once per instance. When
 * the click lands on the matrix iprWrdMtx, MatrixContextMenuManager adds its matrix entries
 * through that manager's creation manager, and then FinalInitializeMenu completes the menu. The
 * after-click handler passes the same form back to that manager, so both phases share its state.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.ModelAdapters;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    [Log]
    internal class ResourcePropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        public ResourcePropertyContextMenuInitializer()
            : base()
        {
            this._contextMenuManager = new ContextMenuManager(false);
        }

        /// <summary>
        /// Returns true only when the form is in neither add nor find mode. The udo and eventInfo
        /// arguments are not read.
        /// </summary>
        private bool IsEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on any other form type leave the menu untouched.
                if (formTypeEx == "DORBEFEN_ResourceProp")
                {
                    var form = eventInfo.CurrentForm;
                    this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    if (eventInfo.ItemUID == "iprWrdMtx")
                    {
                        // The matrix collection lives on the MatrixContextMenuManager type. It is
                        // built on the first matrix right-click and reused after that.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, this._contextMenuManager.CreationManager);
                    }
                    // Runs for every right-click on this form, whether or not matrix entries were
                    // added.
                    this._contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_ResourceProp")
                {
                    var form = eventInfo.CurrentForm;
                    this._contextMenuManager.AfterRightClickEx(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
