/*
 * Builds the right-click menu for the DORBEFEN_ResourceProp form. Before the click,
 * _contextMenuManager prepares for the form, the matrix row entries are added when the click is on
 * iprWrdMtx, and the menu is then finalized. After the click, the manager completes its own
 * handling. Every step checks the form type string, so other forms pass through untouched.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal class ResourcePropertyContextMenuInitializer : ApplicationRightClickEvent
    {
        public ResourcePropertyContextMenuInitializer()
        {
            // A single manager is created per handler instance and reused for every right click,
            // so its state carries across the before and after calls.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        /// <summary>
        /// Returns false in add or find mode and true otherwise; udo and eventInfo do not affect
        /// the result.
        /// </summary>
        private bool IsEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE) && (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ResourceProp")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;

                this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "iprWrdMtx")
                {
                    // The matrix collection is set up lazily on the first matrix right click; the
                    // static flag keeps later clicks from repeating it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) { MatrixContextMenuManager.InitializeMatrixCollection(); }

                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, this._contextMenuManager.CreationManager);
                }

                // Runs on every right click on this form, not only on the matrix, so the menu is
                // always finalized after BeforeRightClickEx.
                this._contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ResourceProp")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                this._contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
