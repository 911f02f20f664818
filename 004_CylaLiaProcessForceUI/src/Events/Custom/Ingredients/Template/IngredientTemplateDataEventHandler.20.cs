/*
 * Handles SAP Business One data events for forms of type DORBEFEN_IgdTmpl, checking adds, updates
 * and deletes, and refreshing the form after a load. Each handler creates an ingredient template
 * object through the factory and fills it from the form with LoadFromForm. It then either has the
 * object check the data or writes the object back with LoadToForm. A failed check or an exception
 * shows a status bar error, registers the error and cancels the event with SetBubbleEvent(false).
 * Update handling spans two calls: OnFormDataUpdateBefore stores the form and object in tempForm
 * and tempUdo, and OnFormDataUpdateAfter reads them back, so the before call must run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using Tools = CylaLia.Core.UI.Tools.StatusBarTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    /// <summary>
    /// HandleEvent checks for the same form type string when the handler is asked at runtime.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        public IngredientTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Freezing here is lifted when validation fails, in the catch below or in
            // OnFormDataAddAfter, so on a successful add the form stays frozen until the add completes.
            this.tempForm = businessObjectInfo.CurrentForm;
            try
            {
                this.tempForm.Freeze(true);
                // A fresh object is created for each event, so nothing carries over from an
                // earlier add.
                var instance = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                ((UIUDOBean)instance).LoadFromForm(this.tempForm);
                // When LoadToFormBeforeAdd returns false, the reason is read from ErrorDescription
                // and shown to the user.
                if (!((UIUDOBean)instance).LoadToFormBeforeAdd(this.tempForm))
                {
                    Tools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (object)((IUDOBean)instance).ErrorDescription);
                    // Cancelling the event stops the add from going ahead.
                    SetBubbleEvent(false);
                    this.tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                Tools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (object)ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                this.tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Releases the freeze left in place by a successful OnFormDataAddBefore, then redraws
            // the form.
            businessObjectInfo.CurrentForm.Freeze(false);
            businessObjectInfo.CurrentForm.Update();
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                // Stored in a field because OnFormDataUpdateAfter writes this same object back to
                // the form after the update.
                this.tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                ((UIUDOBean)this.tempUdo).LoadFromForm(this.tempForm);
                if (!((UIUDOBean)this.tempUdo).LoadToFormBeforeUpdate(this.tempForm))
                {
                    Tools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)((IUDOBean)this.tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                Tools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch means a failure here, for example the data source already
                // existing from an earlier update of the same open form, never stops the form from
                // being reloaded below.
                this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception)
            {
            }
            // Writes the object stored by OnFormDataUpdateBefore back into the stored form; the
            // freeze is released on both the success and the error path.
            try
            {
                ((UIUDOBean)this.tempUdo).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                this.tempForm.Freeze(false);
                Tools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (object)ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Wrapped on its own so a failure here is neither shown nor registered as an
                // update error.
                this.tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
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
                IIngredientTemplate instance = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                ((UIUDOBean)instance).LoadFromForm(form);
                // The delete check relies only on CanDelete; nothing is written back to the form.
                if (!((IUDOBean)instance).CanDelete())
                {
                    Tools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (object)((IUDOBean)instance).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                Tools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (object)ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // The finally releases the freeze on every path, including a refused delete.
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientTemplate instance = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                ((UIUDOBean)instance).LoadFromForm(form);
                ((UIUDOBean)instance).LoadToForm(form);
                // After LoadToForm has written into the form, a form in any mode other than view
                // mode is set to OK mode; view mode is left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are shown and registered, but the event is not cancelled.
                Tools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", (object)ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on the same form type as the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
