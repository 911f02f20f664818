/*
 * Prepares the right-click menu for the ingredient daily value form. Before a menu opens on its
 * matrix, the shared matrix helper is set up and given the menu item to attach to. Form data
 * duplication is started before each right click and disposed afterward.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{

    [EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) {
            // Only right clicks on the matrix item of this form get the row menu.
            if (formTypeEx == "DORBEFEN_IdgDV" && eventInfo.ItemUID == "mtxIdg") {
                // The matrix collection is set up lazily, on the first qualifying right click.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                SAPbouiCOM.MenuItem Menu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref Menu);
            }
            // This runs for every right click the handler receives, not only on the matrix, and
            // pairs with the Dispose call in the after-click handler.
            FormDataDuplicator.Initialize(eventInfo.CurrentForm);
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) {
            FormDataDuplicator.Dispose(eventInfo.FormTypeEx);
        }
    }
}
