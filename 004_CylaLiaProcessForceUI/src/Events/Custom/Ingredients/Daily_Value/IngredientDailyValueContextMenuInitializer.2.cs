/*
 * Prepares context menus when the user right-clicks on the ingredient daily value form. A right
 * click on the mtxIdg matrix sets up the shared matrix collection once, then builds the context
 * menu from application menu "1280". FormDataDuplicator is started for the form before each right
 * click and released by form type afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    class IngredientDailyValueContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_IdgDV")
            {
                if (eventInfo.ItemUID == "mtxIdg")
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    SAPbouiCOM.MenuItem menuItem = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref menuItem);
                }
            }

            // This runs for every right click passed to this handler, not only clicks on the
            // matrix.
            FormDataDuplicator.Initialize(eventInfo.CurrentForm);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            FormDataDuplicator.Dispose(eventInfo.FormTypeEx);
        }
    }
}
