/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_Nutrient", which
 * HandleEvent selects. Before an add, update or delete, each handler gets a new nutrient document
 * from UdoFactoryClass, fills it from the form and runs its check. A failed check or an exception
 * shows an error on the status bar and calls SetBubbleEvent(false), which stops the operation. An
 * update is split in two: OnFormDataUpdateBefore keeps the form and document in tempForm and
 * tempUdo, and OnFormDataUpdateAfter writes that document back, so it depends on the before
 * handler running first. After a load, the document is read from and written back to the form, and
 * the form is set to OK mode unless it is in view mode.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;

using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Base;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{

    [EnableEvent("DORBEFEN_Nutrient")]
    partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while it is read; the finally block
                    // unfreezes it on every path, including both early returns.
                    form.Freeze(true);
                    INutrient document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Nutrient) as INutrient;
                    (document as UIUDOBean).LoadFromForm(form);
                    // A false result from LoadToFormBeforeAdd means the document rejected the add,
                    // so its ErrorDescription is shown and bubbling is stopped to cancel the add.
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", document.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception e)
                {

                    // An exception during the check also cancels the add, after the error is shown
                    // and registered with ExceptionHandler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",  e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                    return;

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
           
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {

                    // The form and document are kept in fields because OnFormDataUpdateAfter reads
                    // them later; if this method fails before assigning them, the after handler
                    // sees whatever they held before.
                    tempForm = businessObjectInfo.CurrentForm;

                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Nutrient) as INutrient;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    // Works like the add path: a false result from LoadToFormBeforeUpdate shows
                    // the document's ErrorDescription and cancels the update.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                    return;

                }
            }
            catch (Exception ex)
            {
                throw;
            }
            
        }
        public override void OnFormDataUpdateAfter( ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-character user data source named "Load"; any exception from Add
                    // is swallowed so that the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {


                }
                // Writes the document kept by OnFormDataUpdateBefore back into the form; a failure
                // is shown and registered but not rethrown, and the update is not cancelled.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen in both the success branch and the catch branch,
                    // because this block has no finally.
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
                    // "Load" is set to "1" after the form has been refilled; an error here is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {

                }
            }
            catch (Exception ex)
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
                    INutrient document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Nutrient) as INutrient;
                    (document as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides whether the record may go; when it returns false, its
                    // ErrorDescription is shown and the delete is cancelled.
                    if (!document.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", document.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                    return;

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike the other handlers, this one does not cancel or rethrow: exceptions are only
        /// shown and registered.
        /// </summary>
        public override void OnFormDataLoadAfter( ref PBusinessObjectInfo businessObjectInfo)
        {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    INutrient document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Nutrient) as INutrient;
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
                    // A successful load leaves the form in OK mode, but a form in view mode keeps
                    // that mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);

                }
                finally
                {
                    form.Freeze(false);
                }

        }
        /// <summary>
        /// String == in C# is ordinal and case-sensitive, so "dorbefen_nutrient" returns false and
        /// that form's events are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms whose FormTypeEx is "DORBEFEN_Nutrient" are handled by this
                // class.
                var value =  (
                    businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient"
                );
                return value;
            }
            catch (Exception ex)
            {
                throw;
            }
           
        }

    }
}
