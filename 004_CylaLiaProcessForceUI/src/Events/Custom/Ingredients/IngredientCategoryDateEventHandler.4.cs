/*
 * Handles SAP Business One form data events for the ingredient category form. Before add, update
 * and delete it builds an ingredient category object from the form through the factory and checks
 * it, cancelling the operation with a status bar error when the check fails or throws. The
 * update-before handler stores the form and object in tempForm and tempUdo, not in locals, and the
 * update-after handler reuses them, so the two must run in that order. After a load the object is
 * rebuilt from the form and written back, and HandleEvent filters events by form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using IDocumentObject = CylaLia.ProcessForce.API.Core.IDocumentObject;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryDateEventHandler: ApplicationDataEvent
    {        
        public IngredientCategoryDateEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IIngredientCategory tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freeze stops redrawing while the object reads and writes the form; the
                    // finally block unfreezes it whether the check passes, fails or throws.
                    tempForm.Freeze(true);
                    // A fresh object is built for each event and filled from the form, then
                    // LoadToFormBeforeAdd decides if the add may go on; false means its
                    // ErrorDescription holds the reason.
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // Setting the bubble event to false makes SAP Business One drop the add,
                        // so the record is not saved.
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception oEx)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", oEx.Message);
                    // Errors are both shown to the user and registered, and the add is cancelled
                    // just as for a failed check.
                    ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                    base.SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add; any exception would simply be rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Assigns tempForm and tempUdo rather than locals, so OnFormDataUpdateAfter
                    // can write this same object back once the update is saved.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // If LoadToFormBeforeUpdate returns false the update is cancelled and the
                    // object's ErrorDescription is shown.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception oEx)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", oEx.Message);
                    ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                    base.SetBubbleEvent(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a short number user data source named Load with length 1; any error
                    // from Add is ignored so the write-back below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                // Relies on tempForm and tempUdo set by OnFormDataUpdateBefore; Freeze(false) is
                // called on both paths because no finally block covers it.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception oEx)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", oEx.Message);
                    ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                }
                try
                {
                    // Sets Load to 1 only after the object has been written back to the form;
                    // failures here are ignored as well.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IIngredientCategory tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // CanDelete decides whether the category may be deleted; false cancels the
                    // delete and shows the object's ErrorDescription.
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception oEx)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", oEx.Message);
                    ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                    base.SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // Reading the form into the object and writing it straight back lets the
                    // object fill in the form from the loaded record.
                    IIngredientCategory tempUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                    (tempUDO as UIUDOBean).LoadFromForm(tempForm);
                    (tempUDO as UIUDOBean).LoadToForm(tempForm);

                    // Keeps view-mode forms read-only and otherwise puts the form in OK mode after
                    // LoadToForm has written to it.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;

                }
                catch (Exception oEx)
                {
                    // Load errors are shown and registered, but unlike add, update and delete the
                    // event is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", oEx.Message);
                    ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for forms whose FormTypeEx is DORBEFEN_IdgCategory, the same
                // name given in the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
