/*
 * Handles context-menu clicks on the item ingredient data form after the menu action runs, acting
 * through MatrixContextMenuManager. Insert adds a row using a fresh item ingredient data document.
 * Delete on the certificates grid edits the dtCerts data table and the document directly, and any
 * other matrix goes through the manager's DeleteRow. Both branches then dispose the context menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    [LogTrace()]
    internal class ItemIngredientDataContextMenuEventHandler : ApplicationContextMenuEvent
    {
        #region OnMenuClickBefore

        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        #endregion OnMenuClickBefore

        #region OnMenuClickAfter

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is worked out again for the Delete check, so an event that is neither
            // Insert nor Delete does nothing and keeps its context menu.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Insert)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                string sMatrixUID = MatrixContextMenuManager.GetMatrixUid(menuEvent);
                // The certificates grid is backed by a data table and not a matrix, so it gets its
                // own delete path instead of the manager's DeleteRow.
                if (sMatrixUID == "grdCerts")
                {
                    int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    IItemIngredientData itemIngredientData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;

                    if (sMatrixUID == "grdCerts")
                    {
                        Form form = menuEvent.CurrentForm;
                        try
                        {
                            // Freezing keeps the form from redrawing between the row removal and
                            // the reload, and the finally block unfreezes it even if a step
                            // throws.
                            form.Freeze(true);
                            var dataTable = menuEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");

                            // With a colLineId of -1, only the grid row is removed; any other
                            // value is matched against U_LineNum to find the certificate to delete
                            // from the document.
                            int pos = dataTable.GetValue("colLineId", rowNo);
                            if(pos == -1)
                            {
                                dataTable.Rows.Remove(rowNo);
                            }
                            else
                            {
                                (itemIngredientData as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                                // The document is first filled from the form, so the list index
                                // found here lines up with the certificate rows shown on screen
                                // before LoadToForm writes the result back.
                                itemIngredientData.Certificates.DelRowAtPos(itemIngredientData.Certificates.ToList().FindIndex(c => c.U_LineNum == pos));
                                dataTable.Rows.Remove(rowNo);
                                (itemIngredientData as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                                // Moving from OK mode to update mode marks the form as changed, so
                                // the deletion can be saved.
                                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE) menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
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
                    // Row deletion for the other listed matrices is left to the manager, which is
                    // given an empty item ingredient data document to work with.
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData);
                }
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }

        #endregion OnMenuClickAfter
    }
}
