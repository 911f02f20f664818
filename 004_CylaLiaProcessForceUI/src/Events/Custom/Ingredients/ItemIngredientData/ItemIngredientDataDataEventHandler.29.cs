/*
 * Handles the item ingredient data form's events: right-click menus on its grids, the chosen menu
 * commands, and the add, update, delete and load of its record. Each handler builds a fresh item
 * ingredient data document from the factory. It fills the document from the form with
 * LoadFromForm, lets it validate or act, and writes it back with LoadToForm, keeping the form
 * frozen meanwhile. Failures show a status bar message, and before-handlers cancel the action with
 * SetBubbleEvent(false). Update is split over two calls that share the form and document through
 * fields. A "Load" user data source is set to 0 before a load and to 6 after an update.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core.Lib;
    using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Acts on the commands picked from the context menus that the initializer below builds for
    /// this form.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmIgdData")]
    class ItemIngredientDataContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // A new record shows no certificates (else its add would save the found record's).
            if (menuEvent.MenuUID == "1282")
                ItemIngredientDataFormHelper.ClearCertificates(menuEvent.CurrentForm);
            // An added row goes through the shared matrix helper with a new empty document. The
            // menu is then disposed and nothing else runs.
            if (Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == Helpers.MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                Helpers.MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData);
                Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                return;
            }

            if (Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // Only the certificate grid's delete is handled here. Every other grid's delete is
                // left to the helper in the else branch.
                string matrixId = Helpers.MatrixContextMenuManager.GetMatrixUid(menuEvent);
                if (matrixId == "grdCerts")
                {
                    int rowNo = Helpers.MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                    API.Documents.Ingredients.IItemIngredientData ItemIngredientData = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                    if (matrixId == "grdCerts")
                    {
                        SAPbouiCOM.Form Form = menuEvent.CurrentForm;
                        try
                        {
                            Form.Freeze(true);
                            SAPbouiCOM.DataTable dt = menuEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            // The line id column separates rows that exist only in the grid (-1)
                            // from rows stored in the document.
                            int id = dt.GetValue("colLineId", rowNo);

                            // A row with id -1 has no document line to remove, so only the data
                            // table row goes. This path disposes the menu itself before returning.
                            if (id == -1)
                            {
                                dt.Rows.Remove(rowNo);
                                Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                                return;
                            }

                            ItemIngredientData.LoadFromForm(Form);
                            // Saved rows are removed from the document at the position of their line
                            // id, not their grid position, then the grid row is dropped and the form
                            // is rebuilt from the document.
                            ItemIngredientData.Certificates.DelRowAtPos(ItemIngredientData.Certificates.ToList().FindIndex(c => c.U_LineNum == id));
                            dt.Rows.Remove(rowNo);
                            ItemIngredientData.LoadToForm(Form);

                            // Removing a stored certificate changes the record, so a form in OK
                            // mode is moved to update mode and the change can be saved.
                            if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                        }
                        finally
                        {
                            // Runs even when a step above throws, so the form is never left frozen
                            // by this handler.
                            Form.Freeze(false);
                        }
                    }
                }

                else
                {
                    Helpers.MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData);
                }

                Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }

    /// <summary>
    /// Builds the context menu before it shows, when the user right-clicks one of the six listed
    /// grids on this form.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmIgdData")]
    class ItemIngredientDataContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ItmIgdData")
            {
                if (eventInfo.ItemUID == "mtxAlg"
                    || eventInfo.ItemUID == "grdCerts"
                    || eventInfo.ItemUID == "mtxClass"
                    || eventInfo.ItemUID == "mtxIgd"
                    || eventInfo.ItemUID == "mtxNut"
                    || eventInfo.ItemUID == "mtxSpec"
                    )
                {
                    // The helper's grid collection is set up once, on the first qualifying
                    // right-click.
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();

                    // The menu item fetched here is passed by reference to the helper, which
                    // builds the context menu from it.
                    SAPbouiCOM.MenuItem oMenuItm = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");

                    Helpers.MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref oMenuItm);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }

    [EnableEvent("DORBEFEN_ItmIgdData")]
    class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                var ItemIngredientData = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                ItemIngredientData.LoadFromForm(Form);
                // LoadToFormBeforeAdd returns false when the document rejects the add. Its
                // ErrorDescription is then shown and the add is cancelled.
                if (!ItemIngredientData.LoadToFormBeforeAdd(Form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ItemIngredientData.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                // Unexpected errors are both shown to the user and registered with the exception
                // handler before the add is cancelled.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                Form.Freeze(false);
            }
        }
        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter, so the after-handler
        /// depends on the before-handler having run on this same instance.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        API.Documents.Ingredients.IItemIngredientData tempUdo;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // After a passing check the form stays frozen until OnFormDataUpdateAfter
                // unfreezes it. Only the failure paths here unfreeze at once.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding throws if Load already exists; the empty catch ignores that so the value
                // can still be set at the end.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception)
            {
            }

            try
            {
                // Writes the document captured before the update back to the form, then releases
                // the freeze left by OnFormDataUpdateBefore.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                return;
            }

            try
            {
                // Load is set to 6 only after the reload succeeded, because a failed reload
                // returns before this step.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception)
            {
            }
        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                var ItemIngredientData = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                ItemIngredientData.LoadFromForm(Form);

                // CanDelete decides whether the record may be removed. When it returns false, its
                // ErrorDescription is shown and the delete is cancelled.
                if (!ItemIngredientData.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ItemIngredientData.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;

            try
            {
                Form.Freeze(true);
                var ItemIngredientData = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;

                // The loaded record is passed through the document and back, so the form shows
                // what LoadToForm derives. The certificate grid is then emptied.
                ItemIngredientData.LoadFromForm(Form);
                ItemIngredientData.LoadToForm(Form);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);

                // View mode is kept. Any other mode becomes OK, because a freshly loaded record
                // has no pending changes.
                if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {

                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits every data handler in this class to this form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by its UID through the application here, not taken from
            // CurrentForm.
            SAPbouiCOM.Form OForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // Item throws when Load does not exist yet. The catch creates it, then sets the
                // same value.
                OForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                OForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                OForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            // Item name and unit fields are blanked after an add so they do not carry over to the
            // next record.
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Blanks the ItmNme and ItmUom user data sources, then releases the COM wrappers taken for
        /// them. Every error is swallowed, so the outcome of the add or delete is not affected.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                var udss = Form.DataSources;
                var userDataSources = udss.UserDataSources;

                SAPbouiCOM.UserDataSource uItmNme = userDataSources.Item("ItmNme");
                SAPbouiCOM.UserDataSource uitmUom = userDataSources.Item("ItmUom");

                uItmNme.ValueEx = "";
                uitmUom.ValueEx = "";

                try
                {
                    // Releases the data source objects before the collections that produced them.
                    // A failed release is ignored.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(uitmUom);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(uItmNme);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(udss);
                }
                catch
                {
                }
            }
            catch
            {

            }
            finally
            {
                Form.Freeze(false);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            // As after an add, the item name and unit fields are blanked once a delete completes.
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ItemIngredientDataDataEventHandler()
        {

        }
    }
}
