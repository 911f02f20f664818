/*
 * Prepares the context menu for the ingredient daily value form's matrix. A right-click on the
 * "mtxIdg" item sets up the matrix collection on first use, then builds the menu from application
 * menu "1280". FormDataDuplicator is initialized for the form before every right-click it handles
 * and disposed afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal class IngredientDailyValueContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_IdgDV" && eventInfo.ItemUID == "mtxIdg")
            {
                // The collection is set up only once, on the first matching right-click; later
                // clicks reuse it.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }
                var SAPMenu = ConnectionHolder.Application.Menus.Item("1280");
                MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref SAPMenu);
            }
            // This runs outside the matrix check, so any right-click on the form triggers it.
            FormDataDuplicator.Initialize(eventInfo.CurrentForm);
        }
        [Log]
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Disposal uses the form type, while initialization uses the form object.
            FormDataDuplicator.Dispose(eventInfo.FormTypeEx);
        }
    }
}
