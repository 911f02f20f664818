/*
 * Handles data events for "DORBEFEN_Nutrient" forms by building a nutrient document from the
 * factory, filling it from the form and running its checks. On a failed check or an exception
 * before add, update or delete, it shows a status-bar error and calls SetBubbleEvent(false) to
 * cancel the event. After a load, it writes the document back into the form and sets OK mode.
 * Update spans two calls that share the tempForm and tempUdo fields: the before-update handler
 * sets them and the after-update handler reuses them, so the after-update handler needs the
 * before-update handler to have run first. HandleEvent decides which forms reach these handlers.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while it validates. The finally block unfreezes it on both return paths
        /// and when an exception is caught.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The factory result is cast with "as", so a result that is not an INutrient
                    // becomes null, fails at the next call and lands in the catch below.
                    API.Documents.Ingredients.INutrient udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_Nutrient) as API.Documents.Ingredients.INutrient;
                    udo.LoadFromForm(form);
                    // A false result cancels the add and shows the document's own ErrorDescription
                    // instead of an exception message.
                    if (!udo.LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    return;
                }
                catch (System.Exception ex)
                {
                    // Any exception is both shown and registered, and it also cancels the add.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add; the try block is empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The fields are assigned before validation, so they hold this form and
                    // document even when the update is cancelled.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_Nutrient) as API.Documents.Ingredients.INutrient;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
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
                    // Failures while adding the "Load" user data source are ignored, so the reload
                    // below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch(System.Exception)
                { }
                // Writes the stored document back into the stored form. With no finally block, the
                // form is unfrozen separately on the success path and in the catch.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);

                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    // Reload errors are shown and registered, but nothing is cancelled because the
                    // update has already happened.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Sets "Load" to "1" only after the reload attempt. Errors here are ignored as
                    // well.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch(System.Exception)
                { }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same pattern as the add check, but it asks CanDelete and cancels the delete when that
        /// returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.Ingredients.INutrient udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_Nutrient) as API.Documents.Ingredients.INutrient;
                    udo.LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    return;
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Round-trips the form through the document by reading it in and then writing it back.
        /// Errors are reported, but the load is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_Nutrient) as API.Documents.Ingredients.INutrient;
                    udo.LoadFromForm(form);
                    udo.LoadToForm(form);
                    // For example, a form in fm_VIEW_MODE keeps that mode, while fm_UPDATE_MODE or
                    // any other mode becomes fm_OK_MODE.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

            public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx is exactly "DORBEFEN_Nutrient" are routed to the
                // handlers above. The comparison is case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
