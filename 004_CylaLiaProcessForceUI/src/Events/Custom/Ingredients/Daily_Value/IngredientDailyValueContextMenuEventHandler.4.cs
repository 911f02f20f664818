/*
 * Handles menu clicks on the ingredient daily value form. After a click, a matrix context-menu Add
 * or Delete is passed to MatrixContextMenuManager together with a new, empty ingredient daily
 * value master data document, and the context menu is disposed. The "ingCompyMn" menu reads the
 * open form into a new document, switches the form to add mode, clones the document and writes it
 * back to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Articles.Sales;
using CylaLia.ProcessForce.API.Bom;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Services.Recipes;
using CylaLia.ProcessForce.UI.Events.Helpers.ChooseFromLists;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using System.Runtime.InteropServices.ComTypes;

    [EnableEvent("DORBEFEN_IdgDV")]
    internal class IngredientDailyValueContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the click; all the work happens in OnMenuClickAfter.
        /// </summary>
        [Log]
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [Log]
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A fresh document with an empty key is created for each click and given to the
                // manager along with the menu event.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if(MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            // This is a separate if, not part of the Add/Delete chain, so it is checked after
            // either of those branches.
            if (menuEvent.MenuUID == "ingCompyMn")
            {
                // Freezing stops the form from redrawing while its contents are read, changed and
                // reloaded; Freeze(false) below turns redraw back on.
                menuEvent.CurrentForm.Freeze(true);
                var newElementDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (newElementDocument as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                // Add mode is set before the values are loaded back, so that saving creates a new
                // record instead of updating the one read above.
                menuEvent.CurrentForm.Mode = BoFormMode.fm_ADD_MODE;
                newElementDocument.Clone();
                (newElementDocument as UIUDOBean).LoadToForm(menuEvent.CurrentForm);
                menuEvent.CurrentForm.Freeze(false);
            }
        }
    }
}
