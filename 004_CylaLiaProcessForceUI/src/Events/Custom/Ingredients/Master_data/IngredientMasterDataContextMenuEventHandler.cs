/*
 * Handles menu clicks on the ingredient master data form. After an Add or Delete chosen from a
 * matrix or grid context menu, it adds or removes a line through MatrixContextMenuManager and then
 * disposes the context menu. For menus 1281 and 1282, it stores the current form before the click
 * and sets focus on tbxCode after it. Certificate rows in grdCerts are deleted here directly, by
 * editing both the dtCerts data table and a document loaded from the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The form is stored in mForm during the before-click phase so that the
                // after-click branch can set focus on it.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // Each add passes AddRow a new ingredient master data document created with an
                    // empty key. The context menu is disposed right after.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ocIngredientMasterData) as IIngredientMasterData);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    string matrixUid = MatrixContextMenuManager.GetMatrixUid(menuEvent);

                    if (matrixUid == "grdCerts")
                    {
                        // rowNo is the right-clicked grid row. It is used both to read U_LineNum
                        // and to remove the row from the data table.
                        int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                        IIngredientMasterData documentToDeleteFrom = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ocIngredientMasterData) as IIngredientMasterData;

                        if (matrixUid == "grdCerts")
                        {
                            SAPbouiCOM.Form form = menuEvent.CurrentForm;
                            try
                            {
                                // The form stays frozen while the table and document change, and
                                // the finally block unfreezes it even if a step throws.
                                form.Freeze(true);

                                DataTable dataTable = menuEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                                // U_LineNum gives the row's line number in the document's certificate
                                // lines. A value of -1 marks a grid row not yet in the document,
                                // so only the grid row is dropped.
                                int index = dataTable.GetValue("U_LineNum", rowNo);
                                if (index == -1)
                                {
                                    dataTable.Rows.Remove(rowNo);
                                }
                                else
                                {
                                    (documentToDeleteFrom as API.Core.UIUDOBean).LoadFromForm(form);
                                    // The certificate is found by its U_LineNum value and deleted
                                    // by its position in the list. For example, with lines
                                    // numbered 0, 3 and 5 and an index of 3, position 1 is
                                    // removed. The document is then written back to the form.
                                    documentToDeleteFrom.Certificates.DelRowAtPos(documentToDeleteFrom.Certificates.ToList().FindIndex(c => c.U_LineNum == index));
                                    dataTable.Rows.Remove(rowNo);
                                    (documentToDeleteFrom as API.Core.UIUDOBean).LoadToForm(form);
                                    // A removal made in OK mode switches the form to update mode,
                                    // marking the change as unsaved. Other modes are left as they
                                    // are.
                                    if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                                        menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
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
                        // Rows of any other matrix are deleted by the manager, which is given a
                        // new document created with an empty key.
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ocIngredientMasterData) as IIngredientMasterData);
                    }
                    // The context menu is disposed after either delete path.
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the form stored by OnMenuClickBefore.
                    FormTools.SetFocusOnEditTextItem(mForm, "tbxCode");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
