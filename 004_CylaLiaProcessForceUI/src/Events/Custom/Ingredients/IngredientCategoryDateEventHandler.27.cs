/*
 * Checks and refreshes ingredient category forms around add, update, delete and load. For each
 * step it builds a fresh ingredient category object from the factory and fills it from the form.
 * It then asks that object to validate or to write values back to the form. On failure it shows a
 * status-bar error, registers the exception and clears the bubble flag so the form action does not
 * go through. Update is the only two-phase flow: the before-handler stores the form and object in
 * tempForm and tempUdo, and the after-handler reads them back, so the before-handler must run
 * first.
 */
using System;
using CylaLia.Core.SystemObjects;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.Logging;
using CylaLia.ProcessForce.UI.Events.Interfaces;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new category is saved. It rejects the add when LoadToFormBeforeAdd returns
        /// false or any step throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while values are read and written, and the finally
                    // block always unfreezes it, including after an exception.
                    form.Freeze(true);

                    // The object is built with an empty key and then filled from the form, so it
                    // reflects unsaved input rather than a stored record.
                    IIngredientCategory pfObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pf_Category) as IIngredientCategory;
                    ((UIUDOBean)pfObject).LoadFromForm(form);
                    if (!((UIUDOBean)pfObject).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", pfObject.ErrorDescription);
                        // This is a validation failure, not an exception, so the error text comes
                        // from the object's ErrorDescription.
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
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Adding a category needs no follow-up work; the handler only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form. It stores the form and
        /// object in tempForm and tempUdo so that OnFormDataUpdateAfter can write the same object
        /// back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pf_Category) as IIngredientCategory;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                // If LoadToFormBeforeUpdate returns false, the update is cancelled and tempUdo
                // still holds the rejected object.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo from the preceding before-update call rather than
        /// businessObjectInfo. It redisplays the object, then sets the "Load" user data source to
        /// "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any failure of Add is swallowed, so the reload below still runs even when
                    // the source cannot be added.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }

                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                    
                    // Unfreeze is done in both the success and the error branch, because this
                    // block has no finally.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // The value is set in its own guarded block, so a failure here is silent and
                    // does not undo the reload.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    IIngredientCategory pfObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pf_Category) as IIngredientCategory;
                    ((UIUDOBean)pfObject).LoadFromForm(form);
                    // Delete is checked only through CanDelete. A false result blocks the delete
                    // and shows the object's ErrorDescription.
                    if (!(pfObject as IUDOBean).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", pfObject.ErrorDescription);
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
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the form values go through a fresh object and back, via
        /// LoadFromForm then LoadToForm, so the object's own form logic is applied to the displayed
        /// data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pf_Category) as IIngredientCategory;
                    ((UIUDOBean)udo).LoadFromForm(form);
                    ((UIUDOBean)udo).LoadToForm(form);
                    // The form is forced into OK mode unless it is in view mode, so a view-only
                    // form is left read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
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
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx equals "DORBEFEN_IdgCategory" are handled, the same
                // id given in the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
            }
            catch
            {
                throw;
            }
        }
    }
}
