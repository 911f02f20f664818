/*
 * Handles the data events of forms of type DORBEFEN_IdgDV for ingredient daily value master data.
 * Each handler creates a fresh document through UdoFactoryClass, fills it from the form with
 * LoadFromForm, and then validates it or writes it back to the form. When validation fails or an
 * exception is thrown, the handler shows a status bar error, and the before-event handlers also
 * call SetBubbleEvent(false). An update spans two calls: OnFormDataUpdateBefore stores the form
 * and document in tempForm and tempUdo, and OnFormDataUpdateAfter reads them, so the before call
 * must run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        /// <summary>
        /// Validates the form's data before an add by copying the form into a new document and
        /// running LoadToFormBeforeAdd on it; a false result shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // The form is frozen while the document reads it, and the finally block
                    // unfreezes it on every path, including after an exception.
                    form.Freeze(true);
                    // If the factory result does not support these casts, "as" yields null and the
                    // next call throws; the catch below then reports that error as an add error.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdgDV) as IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // Called on both the false-result path and the exception path, so neither
                        // lets the add go on unchallenged.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch(Exception ex)
            {
                // The bare throw rethrows the same exception and keeps its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Only unfreezes the form; OnFormDataAddBefore has already unfrozen it in its finally
        /// block.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one does not freeze the form, and it keeps the
        /// form and document for OnFormDataUpdateAfter instead of using locals.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    // Overwrites the document kept from any earlier update, so
                    // OnFormDataUpdateAfter always sees the document from the latest update.
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdgDV) as IIngredientDailyValueMasterData;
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
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo from OnFormDataUpdateBefore. The three steps each have their
        /// own try, so a failure in one does not skip the others.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding a second user data source named Load fails on a form that already has
                    // one, for example after an earlier update; that failure is ignored.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // The form is unfrozen on the error path as well, because there is no finally
                    // block here.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Runs after LoadToForm, so Load reads "1" only once the document has been
                    // written back to the form.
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

        /// <summary>
        /// Before a delete, copies the form into a new document and asks CanDelete; a false result
        /// shows ErrorDescription and stops the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdgDV) as IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the form contents after a record loads by reading the form into a document and
        /// writing it straight back with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IdgDV) as IIngredientDailyValueMasterData;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);

                    // Forms in view mode stay in view mode; any other form is set to OK mode after
                    // being filled.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
        /// The comparison with == is ordinal and case-sensitive, so a form type of "dorbefen_idgdv"
        /// would return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_IdgDV reach the handlers above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
            }
            catch(Exception ex)
            {
                throw;
            }
        }
    }
}
