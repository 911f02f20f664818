/*
 * Before a right-click on the daily value form's "mtxIdg" matrix, builds the matrix context menu.
 * The shared matrix collection is set up on first use. FormDataDuplicator is prepared for the
 * current form before the click and disposed by form type after it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal class IngredientDailyValueContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_IdgDV" &&
                eventInfo.ItemUID == "mtxIdg")
            {
                // The collection is static state shared across events, so it is built only once.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                // Menu "1280" is passed by ref so the manager can add its entries to it.
                MenuItem openedMenu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref openedMenu);
            }

            // This sits outside the matrix check, so it runs on every right-click this handler
            // receives.
            FormDataDuplicator.Initialize(eventInfo.CurrentForm);
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            FormDataDuplicator.Dispose(eventInfo.FormTypeEx);
        }
    }
}
