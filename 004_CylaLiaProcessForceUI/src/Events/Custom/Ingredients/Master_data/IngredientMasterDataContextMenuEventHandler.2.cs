/*
 * Handles the ingredient master data form's menu, right-click and data events. Each handler loads
 * the form into an ingredient master data document from UdoFactoryClass, acts on that document and
 * writes it back with LoadToForm. A right-click on one of the four listed grids sets up a matrix
 * context menu through MatrixContextMenuManager. The menu click that follows adds or deletes a
 * row, and certificate rows in grdCerts are handled here directly against the dtCerts table. Add,
 * update and delete are checked by the document and cancelled with SetBubbleEvent(false) on
 * failure or exception. Update spans two calls that share tempForm and tempUdo, and the Load user
 * data source is set to 0 before a load and to 4 after an update.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using System;
using System.Linq;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    
    /// <summary>
    /// The context menu, right-click and data handlers in this file serve only the
    /// "DORBEFEN_IgdMasterData" form type.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Keeps the current form in mForm for menus 1281 and 1282 so that OnMenuClickAfter can put
        /// the focus on tbxCode once the menu action has run.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
           
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // A new record shows no certificates (else its add would save the found record's).
            if (menuEvent.MenuUID == "1282")
                Forms.Custom.Ingredients.IngredientMasterDataFormHelper.ClearCertificates(menuEvent.CurrentForm);
            // Add-row clicks get a fresh, empty master data document and MatrixContextMenuManager
            // does the row work; the context menu is disposed afterwards in both the add and the
            // delete branch.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                MatrixContextMenuManager.AddRow(menuEvent, Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                
                string matrixUID = MatrixContextMenuManager.GetMatrixUid(menuEvent);
                // Certificate rows are removed here rather than by DeleteRow, while every other
                // matrix goes through MatrixContextMenuManager.DeleteRow in the else branch.
                if (matrixUID == "grdCerts")
                {
                    int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                    if (matrixUID == "grdCerts")
                    {
                        SAPbouiCOM.Form form = menuEvent.CurrentForm;

                        try
                        {
                            // Freezing stops the form from redrawing between the table and
                            // document edits, and the finally block unfreezes it even if a step
                            // throws.
                            form.Freeze(true);
                            SAPbouiCOM.DataTable dt = menuEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");

                            // A U_LineNum of -1 marks a row that is not yet in the document, so
                            // only the table row is dropped; any other value is searched for among
                            // the document's certificates.
                            int certId = dt.GetValue("U_LineNum", rowNo);
                            if (certId == -1)
                            {
                                dt.Rows.Remove(rowNo);
                            }
                            else
                            {
                                // The document is read from the form before the delete so that the
                                // position search runs over the certificates the form currently
                                // holds.
                                udo.LoadFromForm(form);
                                // Saved certificates are deleted from the document at the position
                                // of their line number first, then from the table, and then the
                                // document is written back to the form.
                                udo.Certificates.DelRowAtPos(udo.Certificates.ToList().FindIndex(c => c.U_LineNum == certId));
                                // Example: grid row 0 with U_LineNum 7, in a document whose
                                // certificates have line numbers 5 and 7, deletes document
                                // position 1 and then table row 0.
                                dt.Rows.Remove(rowNo);

                                udo.LoadToForm(form);
                                // Switching an unchanged form from OK to update mode lets the
                                // removal be saved; forms in any other mode keep their mode.
                                if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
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
                    MatrixContextMenuManager.DeleteRow(menuEvent, Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData);
                }
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);

            }
            else if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // mForm comes from OnMenuClickBefore, not from this event, so the focus goes to
                // the form captured before the menu ran.
                API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm,"tbxCode");
            }

        }
    }

    /// <summary>
    /// Builds the matrix context menu under menu 1280 when the user right-clicks mtxAlg, mtxSpec,
    /// mtxClass or grdCerts; other items get no menu from this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_IgdMasterData")
            {
                if (eventInfo.ItemUID == "mtxAlg" ||
                    eventInfo.ItemUID == "mtxSpec" ||
                    eventInfo.ItemUID == "mtxClass"
                    || eventInfo.ItemUID == "grdCerts"
                    )
                {
                    // The matrix collection is set up on the first qualifying right-click and
                    // reused after that.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();

                    SAPbouiCOM.MenuItem mParentMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref mParentMenuItem);
                }

              
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }

    /// <summary>
    /// Checks and refreshes the master data document around add, update, delete and load of the
    /// form; HandleEvent limits it to the DORBEFEN_IgdMasterData form type.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                udo.LoadFromForm(form);
                // LoadToFormBeforeAdd returning false cancels the add and shows the document's
                // ErrorDescription; an exception also cancels it and is registered with
                // ExceptionHandler.
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }



        /// <summary>
        /// tempForm and tempUdo carry the form and the document from OnFormDataUpdateBefore to
        /// OnFormDataUpdateAfter, so the two calls must come in that order on one handler instance.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        API.Documents.Ingredients.IIngredientMasterData tempUdo;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // On success the form stays frozen here and is unfrozen in OnFormDataUpdateAfter;
                // only the failure paths unfreeze it at once.
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Sets the Load user data source to 4; if Item throws because the source is
                // missing, it is added as a short number of size 5 and then set.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }

            try
            {
                // The document read before the update is written back to the form, and the form is
                // unfrozen whether this succeeds or throws.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                udo.LoadFromForm(form);
                // CanDelete returning false cancels the delete and shows the document's
                // ErrorDescription; exceptions cancel it as well.
                if (!(udo.CanDelete()))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                // Reading the loaded form into the document and writing it back refills the form
                // from the document. ClearCertificates is then called, and the form is left in OK
                // mode unless it is in view mode.
                udo.LoadFromForm(form);
                udo.LoadToForm(form);
                Forms.Custom.Ingredients.IngredientMasterDataFormHelper.ClearCertificates(form);
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Resets Load to 0 before each load, creating the source the same way as after an
            // update when it is missing.
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// The Log attribute with AttributeExclude keeps PostSharp logging off this constructor.
        /// </summary>
        [Log(AttributeExclude = true)]
        public IngredientMasterDataDataEventHandler()
        {
        }
    }
}
