/*
 * Prepares the right-click menu on the ingredient daily value form. On a right click on matrix
 * "mtxIdg", it sets up the matrix collection once and builds the context menu against application
 * menu "1280". FormDataDuplicator is initialized with the form before each right click and
 * disposed by form type after it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal class IngredientDailyValueContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if ((formTypeEx == "DORBEFEN_IdgDV") && (eventInfo.ItemUID == "mtxIdg"))
            {
                // The collection is shared, so it is built only on the first right click that
                // reaches here.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                MenuItem menu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menu);
            }

            // Runs for every right click on the form, not only on the matrix.
            FormDataDuplicator.Initialize(eventInfo.CurrentForm);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Disposal goes by form type, while initialization took the form object.
            FormDataDuplicator.Dispose(eventInfo.FormTypeEx);
        }
    }
}
