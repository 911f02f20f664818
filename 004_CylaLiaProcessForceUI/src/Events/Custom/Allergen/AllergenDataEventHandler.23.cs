/*
 * Checks and syncs the allergen form with an allergen document object around SAP Business One form
 * data events. For add, update and delete, the "before" handlers build a new allergen from the
 * form's current contents and ask it to check or prepare the change. When it refuses or throws,
 * they show a status-bar error and cancel the event. Update is split across two calls that share
 * state: the before handler stores the form and the prepared allergen in tempForm and tempUdo, and
 * the after handler writes that same object back to the form, so it relies on the before handler
 * having run for that update. After a load, the allergen is read from the form and written back,
 * then the form mode is reset.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using OldPF = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new allergen, fills it from the form, then lets LoadToFormBeforeAdd prepare or
        /// check the record; a false result cancels the add and shows the allergen's
        /// ErrorDescription. Any exception is also shown, logged and turned into a cancelled add
        /// rather than propagating.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var businessObject = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing holds back the form's redraw while it is read and written; the
                    // finally block below undoes it even when an exception is thrown.
                    businessObject.Freeze(true);
                    IAllergen allergen = OldPF.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                    (allergen as UIUDOBean).LoadFromForm(businessObject);
                    if (!(allergen as UIUDOBean).LoadToFormBeforeAdd(businessObject))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)allergen).ErrorDescription);
                        // A false bubble event stops SAP Business One from carrying out the add.
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    businessObject.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done once an add has completed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These fields outlive this call: OnFormDataUpdateAfter reads both, so the
                    // allergen prepared here is the one written back after the update.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = OldPF.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // When LoadToFormBeforeUpdate returns false the update is cancelled, but
                    // tempForm and tempUdo still hold this attempt's values.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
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
                    // Any exception from adding the "Load" user data source is swallowed, so the
                    // steps below still run.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success path and the error path below.
                    tempForm.Freeze(false);
                } catch (Exception em)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", em.Message);
                    ExceptionHandler.RegisterError(em.Message, true, em);
                } try
                {
                    // Set only after LoadToForm has been attempted; failures of this step are
                    // ignored as well.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                } catch (Exception)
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
            try
            {
                var businessObject = businessObjectInfo.CurrentForm;
                try
                {
                    businessObject.Freeze(true);
                    IAllergen allergen = OldPF.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                    (allergen as UIUDOBean).LoadFromForm(businessObject);

                    // CanDelete decides whether the record may be removed; on false its
                    // ErrorDescription is shown and the delete is cancelled.
                    if (!((IUDOBean)allergen).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)allergen).ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    businessObject.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done once a delete has completed.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// No work is done before a load; all load handling happens in OnFormDataLoadAfter.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var businessObject = businessObjectInfo.CurrentForm;
                try
                {
                    businessObject.Freeze(true);
                    IAllergen allergen = OldPF.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                    (allergen as UIUDOBean).LoadFromForm(businessObject);
                    (allergen as UIUDOBean).LoadToForm(businessObject);
                    // After LoadToForm writes values into the form, OK mode marks the loaded
                    // record as unchanged; a form in view mode keeps its mode.
                    if (businessObject.Mode != BoFormMode.fm_VIEW_MODE)
                        businessObject.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // Load errors are shown and logged, but unlike add, update and delete, no
                    // event is cancelled here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    businessObject.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Restricts this handler to forms whose type is "DORBEFEN_Allergen".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
