/*
 * Handles data events for ingredient template forms. Before add, update and delete, it builds an
 * ingredient template document from the form's contents and checks it. A failed check or an
 * exception shows a status bar error and cancels the event. After add, update and load, it writes
 * data back and unfreezes the form. Update is split across two calls that share state:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so the after handler relies on the before handler having run
 * for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        public IngredientTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The shared tempForm field is also overwritten by OnFormDataUpdateBefore and read by
            // OnFormDataUpdateAfter.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen past this method when validation passes. A failed
                // validation or an exception unfreezes it here.
                tempForm.Freeze(true);
                // The document is created with an empty key and then filled from what the user
                // entered on the form.
                var udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oIngredientTemplate) as IIngredientTemplate);
                (udo as UIUDOBean).LoadFromForm(tempForm);
                // A false result means the document rejected the add, and udo.ErrorDescription
                // carries the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Cancelling the bubble stops the add, so nothing is saved.
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // The exception is both shown on the status bar and registered with its full
                // details.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
            finally
            {
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This pairs with the freeze left in place by OnFormDataAddBefore when validation
                // passed. Update then redraws the form.
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            finally
            {
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // The document is kept in tempUdo so that OnFormDataUpdateAfter writes this same
                // instance back to the form instead of building a new one.
                tempUdo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oIngredientTemplate) as IIngredientTemplate);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // When the check fails, the update is cancelled, but tempForm and tempUdo stay
                // set.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The empty catch lets a repeated update continue when adding the "Load"
                    // source fails, such as when an earlier update already added it.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (System.Exception)
                { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    // The form is unfrozen on the error path as well, so a failed reload does not
                    // leave it frozen.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // The "Load" source is set to "2" after the reload, and any failure here is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (System.Exception)
                { }
            }
            finally
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oIngredientTemplate) as IIngredientTemplate);
                    (udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete alone decides whether the delete may go ahead. False cancels it
                    // and shows udo.ErrorDescription.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The finally block unfreezes the form on every path, including a rejected
                    // delete and an exception.
                    form.Freeze(false);
                }
            }
            finally
            {
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oIngredientTemplate) as IIngredientTemplate);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Writing the document back can leave the form marked as changed. Switching to
                    // OK mode, unless the form is in view mode, shows the freshly loaded record as
                    // unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load errors are reported but the bubble is not cancelled, so the record
                    // stays loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            finally
            {
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose type matches the same string as the EnableEvent attribute are
            // handled, and all other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
