/*
 * Handles SAP Business One form data events for the allergen form. Before add, update and delete
 * it checks the record through an allergen object built from the form, and after load and update
 * it writes that object back into the form. Each handler gets a new object from UdoFactoryClass
 * and fills it from the form with LoadFromForm, then either asks it to validate or writes it back
 * with LoadToForm. A failed check shows a status bar error and calls SetBubbleEvent(false) so the
 * action does not go ahead. Update is split across two handlers: OnFormDataUpdateBefore stores the
 * form and object in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the two must
 * run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved. The object reads the form and LoadToFormBeforeAdd
        /// checks it; a false result shows the object's ErrorDescription and cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while values are read, and the finally block
                    // unfreezes the form on every path, including errors.
                    form.Freeze(true);

                    var udo =
                        UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.proc_force_ud_allergen) as IAllergen;
                    ((UIUDOBean) udo).LoadFromForm(form);
                    if (!((UIUDOBean) udo).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                            udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception exception)
                {
                    // Any exception during the check is shown, registered and also cancels the
                    // add, so a record that could not be checked is not added.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // Rethrows unchanged, so an exception from reading CurrentForm reaches the caller
                // as is.
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add; unlike an update, the form is not refilled here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form. It keeps the form and
        /// object in tempForm and tempUdo rather than in locals, for OnFormDataUpdateAfter to use.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Overwritten on each update, so the after handler always sees what the latest
                    // before call stored.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.proc_force_ud_allergen) as IAllergen;
                    ((UIUDOBean) tempUdo).LoadFromForm(tempForm);
                    if (!((UIUDOBean) tempUdo).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                            tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the object captured before the update back into the form, reusing tempUdo without
        /// reading the form again.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding "Load" throws if the form already has that data source, as after a
                    // first update; the empty catch lets later updates carry on.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception exception)
                {
                }

                try
                {
                    ((UIUDOBean) tempUdo).LoadToForm(tempForm);
                    // Freeze(false) is called on both the success and the error path, so the form
                    // ends unfrozen whether or not LoadToForm succeeds.
                    tempForm.Freeze(false);
                }
                catch (System.Exception exception)
                {
                    tempForm.Freeze(false);
                    // Errors here are shown and registered only; no SetBubbleEvent call is made
                    // after the update.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }

                try
                {
                    // The flag is set to "1" only after the write-back attempt, and failures are
                    // ignored as with the Add above.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception exception)
                {
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The check is left to CanDelete on an object filled from the form; false shows
        /// ErrorDescription and cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo =
                        UdoFactoryClass.CreateDocument(string.Empty,
                            ObjectTypes.proc_force_ud_allergen) as IAllergen;
                    ((UIUDOBean) udo).LoadFromForm(form);
                    if (udo.CanDelete() == false)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                            udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception exception)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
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

        /// <summary>
        /// Rebuilds the object from the loaded form and writes it straight back, so values the
        /// object sets during loading appear on screen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form;

                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.proc_force_ud_allergen) as IAllergen;
                    ((UIUDOBean) udo).LoadFromForm(form);
                    ((UIUDOBean) udo).LoadToForm(form);
                    // Any mode other than view is reset to OK mode after the write-back, while a
                    // form in view mode stays in view mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception exception)
                {
                    // Load errors are shown and registered; nothing is cancelled here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var returnvalue = false;

            try
            {
                // True only when FormTypeEx is exactly "DORBEFEN_Allergen"; any other form type
                // gives false.
                returnvalue = businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
            }
            catch (System.Exception ex)
            {
                throw;
            }

            return returnvalue;
        }
    }
}
