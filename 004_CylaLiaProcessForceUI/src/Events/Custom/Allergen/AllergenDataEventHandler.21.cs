/*
 * Runs business checks on the allergen form's add, update and delete actions and refreshes the
 * form after loads and updates. Each handler builds an allergen document from the factory, fills
 * it from the form, and either validates it or writes it back to the form, freezing the form
 * around the work. On a failed check or an error, it shows a status-bar message, registers the
 * error and clears the bubble flag so the action is held back. The update pair shares tempForm and
 * tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    using CylaLia.ProcessForce.API.Documents.Ingredients;

    [EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new allergen before it is added. It loads the form values into a fresh
        /// document and lets LoadToFormBeforeAdd decide; a false result shows the document's
        /// ErrorDescription and clears the bubble flag so the add does not go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.UDO_Allergen) as IAllergen;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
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
                    // Sits in finally so the form is unfrozen whether validation passed, failed or
                    // threw.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                // An exception raised outside the inner handling, such as while reading
                // CurrentForm, reaches the caller unchanged.
                throw;
            }
        }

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
                    // tempForm and tempUdo are assigned without var, so they are class members
                    // rather than locals. OnFormDataUpdateAfter reads these same values later.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_Allergen)
                            as CylaLia.ProcessForce.API.Documents.Ingredients.IAllergen;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // Unlike the add and delete checks, this path does not freeze the form. The
                    // form is unfrozen later in OnFormDataUpdateAfter.
                    if(!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                    ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                    SetBubbleEvent(false);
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
                    // Any failure to add the "Load" user data source is ignored, so a source left
                    // from an earlier update does not stop the refresh below.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                // Writes the document kept by OnFormDataUpdateBefore back to the form.
                // Freeze(false) is called on both the success and the error path.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception Ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                    ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                }

                try
                {
                    // Sets the "Load" flag to "1" after the refresh. A failure here is ignored,
                    // like the add above.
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

        /// <summary>
        /// Blocks deletion when the document built from the form reports, through CanDelete, that
        /// it may not be removed. Its ErrorDescription is shown as the reason.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.UDO_Allergen) as IAllergen;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                            tempUdo.ErrorDescription);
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
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes a just-loaded record by reading the form into a document and writing it
        /// straight back, so the document's own form logic runs on the loaded data. Unlike the
        /// checks above, an error here only reports; the bubble flag is left untouched.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_Allergen) as IAllergen;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // A form in view mode keeps that mode. Any other mode becomes OK mode once the
                    // load has been applied.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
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
        /// Claims an event only when the form type is exactly "DORBEFEN_Allergen", the same name
        /// given in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
