/*
 * Checks and refreshes the ingredient classification type form around SAP Business One add,
 * update, delete and load events, for forms whose type HandleEvent accepts. Each handler builds a
 * fresh IIngredientClassificationType through UdoFactoryClass and fills it from the form with
 * LoadFromForm. The before-add and before-update handlers call LoadToFormBeforeAdd or
 * LoadToFormBeforeUpdate; the before-delete handler calls CanDelete; on failure each shows
 * ErrorDescription and cancels the event. The update pair must run in order, because
 * OnFormDataUpdateBefore stores the form and object in the class members tempForm and tempUdo,
 * which OnFormDataUpdateAfter then uses to write the object back to the form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Custom;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    [Log(AttributePriority = Consts.LogAttributes.Events)]
    internal partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The constructor is left out of the class-level logging.
        /// </summary>
        [Log(AttributeExclude = true)]
        public IngredientClassificationFormDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while the object reads it; the
                    // finally block unfreezes it on every path, including exceptions.
                    tempForm.Freeze(true);
                    IIngredientClassificationType tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                    // A false result means the check failed, and tempUdo.ErrorDescription holds
                    // the reason shown to the user.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // A false bubble flag stops SAP Business One from carrying out the add.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    // Any exception also cancels the add, and it is both shown on the status bar
                    // and registered with the shared exception handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler neither freezes nor unfreezes the form, and it keeps
        /// the form and object for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These are class members rather than locals, so the after-update handler sees
                    // the same form and object.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                    // A false result cancels the update and shows tempUdo.ErrorDescription.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This runs after a successful update and writes the object kept by OnFormDataUpdateBefore
        /// back onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // This registers a one-character short-number user data source named Load; any
                    // failure here is ignored so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success path and the error path of the
                    // reload.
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
                    // Load is set to "1" only after the reload attempt, whether or not it
                    // succeeded; a failure here is ignored as well.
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
                Form tempForm = businessObjectInfo.CurrentForm;

                try
                {
                    tempForm.Freeze(true);
                    IIngredientClassificationType tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                    // CanDelete decides whether the record loaded from the form may be removed; if
                    // it may not, the delete is cancelled with its ErrorDescription.
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a record loads, the object is filled from the form and written back to it,
                // so its own form values are applied on top of the loaded data.
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);

                    // The form is put in OK mode after the write-back, unless it is in view mode,
                    // so the refresh does not leave it looking edited; view mode is left
                    // unchanged.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // A load failure is reported and registered but not cancelled, because the
                    // data has already loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_IgdClTp reach the handlers above; all
                // other forms get false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
