/*
 * Checks Allergen records on an SAP Business One form during add, update and delete, and refreshes
 * the form after a load. Each handler asks the factory for a new Allergen object and fills it from
 * the form. On add, update and delete it then runs a check. If the check returns false or anything
 * throws, the handler shows a status-bar error and calls SetBubbleEvent(false), which cancels the
 * operation. Update is split across two events: OnFormDataUpdateBefore stores the form and object
 * in the fields tempForm and tempUdo, and OnFormDataUpdateAfter reads them, so it needs the before
 * handler to have run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;


namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try block so that the finally block can always unfreeze
            // it, even when creating or loading the object throws.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the object reads its fields and the
                // check runs.
                form.Freeze(true);
                IAllergen udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);

                // A false return means the add check failed, and the reason is then in
                // udo.ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Cancelling the event stops the add, so nothing is saved.
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These shared fields carry the form and object over to OnFormDataUpdateAfter,
                // which gets no object of its own.
                tempForm = businessObjectInfo.CurrentForm;

                var tmp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen);

                tempUdo = tmp as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false return blocks the update in the same way a failed add check blocks the
                // add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The "Load" user data source is added here and its value is set further down; any
                // exception from adding it is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Both the success path and the catch path unfreeze tempForm.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // The value "1" is set only after LoadToForm has run, and a failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new object is built from the form so that the delete check sees the values as
                // they are now.
                IAllergen udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled and udo.ErrorDescription
                // is shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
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

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The object reads the loaded record from the form and then writes back to it
                // through LoadToForm.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // After those writes the form is returned to OK mode, unless it is in view mode,
                // which is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // A load error is reported, but the event is not cancelled, because the record is
                // already loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);

            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Allergen form type reach the overrides above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
