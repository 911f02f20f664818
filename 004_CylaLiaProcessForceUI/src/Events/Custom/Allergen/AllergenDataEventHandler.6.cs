/*
 * Checks and refreshes Allergen form data around the form's data events. Before an add, update or
 * delete, each handler builds a new IAllergen from the factory, fills it from the form and asks it
 * to validate. If the check fails or throws, the handler shows a status-bar error and cancels the
 * event with SetBubbleEvent(false). After a load, the object is rebuilt from the form and written
 * back. An update is split across two handlers: the before-handler stores the form and object in
 * tempForm and tempUdo, and the after-handler reuses them, so it relies on the before-handler
 * having run for the same update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbobsCOM;
using SAPbouiCOM;

using System;
using CylaLia.ProcessForce.API.Core;


namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {

        public AllergenDataEventHandler() : base()
        {
        }

        // Add logic

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form;
            IAllergen _udo;

            try
            {
                _form = businessObjectInfo.CurrentForm;
                try
                {
                    // The freeze stops repainting while the object reads the form, and the finally
                    // block unfreezes it even on the early return or an exception.
                    _form.Freeze(true);

                    // A new object is built for each event, and LoadFromForm copies the current
                    // form values into it. When LoadToFormBeforeAdd returns false, the add is
                    // rejected and the object's ErrorDescription is shown.
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ofAllergen) as IAllergen;
                    (_udo as UIUDOBean).LoadFromForm(_form);
                    if (!(_udo as UIUDOBean).LoadToFormBeforeAdd(_form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", _udo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // An exception while validating is reported and logged, and it also cancels
                    // the add, so a failed check never lets the record through.
                    SetBubbleEvent(false);
                }
                finally
                {
                    _form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add; unlike update, the form is not reloaded from the object.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields, not locals, because OnFormDataUpdateAfter uses them to
                // write the object back to the form after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ofAllergen) as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // If adding fails, for example because an earlier update already added this
                    // data source, the error is ignored and the value is still set below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {

                }
                // Writes the object kept by the before-handler back to the form. Errors here are
                // shown and logged, but there is no SetBubbleEvent call.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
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

                    // Set to 1 once the write-back above has been attempted; a failure is ignored
                    // like the Add.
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
            SAPbouiCOM.Form _form;

            IAllergen _udo;

            try
            {
                _form = businessObjectInfo.CurrentForm;
                try
                {
                    _form.Freeze(true);
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ofAllergen) as IAllergen;
                    (_udo as UIUDOBean).LoadFromForm(_form);

                    // Deletion depends only on CanDelete for an object built from the current form
                    // values. When it returns false, the delete is cancelled with the object's
                    // ErrorDescription.
                    if (!_udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", _udo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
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
                    _form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }



        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _form;

            IAllergen _udo;
            try
            {
                _form = businessObjectInfo.CurrentForm;
                try
                {
                    _form.Freeze(true);
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ofAllergen) as IAllergen;
                    (_udo as UIUDOBean).LoadFromForm(_form);
                    (_udo as UIUDOBean).LoadToForm(_form);
                    // View mode is left as it is; any other mode is reset to OK so that the values
                    // just written back do not leave the loaded record in an edited state.
                    if (_form.Mode != BoFormMode.fm_VIEW_MODE) _form.Mode = BoFormMode.fm_OK_MODE;

                }
                catch (Exception ex)
                {
                    // Load errors are only shown and logged; the event is not cancelled here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    _form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when the event's form type equals DORBEFEN_Allergen exactly, using
            // an ordinal, case-sensitive comparison.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
