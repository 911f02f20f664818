/*
 * Handles context-menu clicks on the item ingredient data form after the menu action has run. An
 * Add click appends a row through MatrixContextMenuManager, using a newly created item ingredient
 * data document. A Delete click on the certificates grid is handled here by editing the grid's
 * data table and, for saved lines, the document bound to the form. Deletes on any other matrix go
 * to MatrixContextMenuManager.DeleteRow. Both branches end by disposing the context menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal class ItemIngredientDataContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The body is empty, so no check runs before the click.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Clicks that are neither Add nor Delete do nothing here.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                MatrixContextMenuManager.AddRow(menuEvent,
                    (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as
                        IItemIngredientData));
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                     MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var SourceMatrixUID = MatrixContextMenuManager.GetMatrixUid(menuEvent);
                // Certificates sit in a grid backed by the dtCerts data table, so they are removed
                // here rather than through DeleteRow.
                if (SourceMatrixUID == "grdCerts")
                {
                    var rowIndex = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    var ingredientData = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as IItemIngredientData;
                    if (SourceMatrixUID == "grdCerts")
                    {
                        var form = menuEvent.CurrentForm;
                        try
                        {
                            // Freezing stops redraws while the grid and the form are rewritten,
                            // and the finally block unfreezes the form even if a step throws.
                            form.Freeze(true);

                            var dt = menuEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            // colLineId holds the line's id in the document, or -1 for a row
                            // that exists only in the grid.
                            var changeType = dt.GetValue("colLineId", rowIndex);
                            // This unboxing cast throws if the column value is not a boxed int.
                            var pos = (int) changeType;
                            if (pos == -1)
                            {
                                dt.Rows.Remove(rowIndex);
                            }
                            else
                            {
                                (ingredientData as API.Core.UIUDOBean).LoadFromForm(form);
                                ingredientData.Certificates.DelRowAtPos(ingredientData.Certificates.ToList().FindIndex(c => c.U_LineNum == pos));
                                dt.Rows.Remove(rowIndex);
                                (ingredientData as API.Core.UIUDOBean).LoadToForm(form);
                                // Only OK mode is switched to Update mode, which marks the form as
                                // having unsaved changes.
                                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
                else
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent,
                        (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as
                         IItemIngredientData));
                }

                // Runs after either delete path.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
