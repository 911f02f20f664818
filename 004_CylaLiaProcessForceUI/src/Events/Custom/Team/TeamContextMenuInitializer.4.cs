/*
 * Handles right-clicks on "DORBEFEN_Team" forms: before the menu opens it sets up
 * FormDataDuplicator for the form and, on the "teamMemMtx" matrix, builds a context menu from menu
 * item "1280"; afterwards it disposes that duplicator state.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Team")
            {
                var form = eventInfo.CurrentForm;
                // Runs on every right-click of this form, not only on the matrix, and is paired
                // with the Dispose call in OnRightClickAfter.
                FormDataDuplicator.Initialize(form);
                if (eventInfo.ItemUID == "teamMemMtx")
                {
                    // The matrix collection is built once, on the first right-click over the
                    // matrix, and reused afterwards.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    var copy = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");

                    // The menu item goes by ref, so InitializeContextMenu may replace the
                    // reference held in copy.
                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref copy);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if(formTypeEx == "DORBEFEN_Team")
            {
                var form = eventInfo.CurrentForm;
                // Disposes by form type string, whereas Initialize received the form object.
                FormDataDuplicator.Dispose(formTypeEx);
            }
        }
    }
}
