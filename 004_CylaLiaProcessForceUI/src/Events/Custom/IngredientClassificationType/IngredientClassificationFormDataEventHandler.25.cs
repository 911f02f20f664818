/*
 * Checks and refreshes the Ingredient Classification Type form around its data events: before an
 * add, update or delete it copies the form into a fresh business object and lets that object
 * validate or approve the action. If validation fails or anything throws, it shows a status-bar
 * error and cancels the action by turning off the bubble event. The update path is split over two
 * calls: OnFormDataUpdateBefore stores the form and the object in class-level tempForm and
 * tempUdo, and OnFormDataUpdateAfter reuses them to write the object back to the form. After a
 * record loads, the object is read from and written back to the form, and the form mode is reset.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler()
        {
        }
        /// <summary>
        /// Runs before an add. The form's values go into a new object, and LoadToFormBeforeAdd
        /// decides whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IIngredientClassificationType tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the object reads and writes its
                // fields. The finally block always unfreezes it, even when an exception is thrown.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;

                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // A false result means the object rejected the data, and its ErrorDescription
                // holds the reason shown to the user.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription);
                    // Turning off the bubble event cancels the add, so nothing invalid is saved.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // Beyond the status-bar message, the exception is also recorded, together with its
                // message and the exception object.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// This method assigns the class-level tempForm and tempUdo, not locals.
        /// OnFormDataUpdateAfter depends on both being set here first. Unlike add and delete, this
        /// path does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // If LoadToFormBeforeUpdate returns false, the update is cancelled and the
                // object's ErrorDescription is shown.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses the tempForm and tempUdo stored by OnFormDataUpdateBefore, so that method must run
        /// first for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Adds a one-character short-number user data source named "Load". Any exception from
            // the add is ignored, so it never blocks the reload below.
            try{tempForm.DataSources.UserDataSources.Add("Load",SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,1);}catch(Exception){}
			
            // Writes the object from the before-update step back to the form. The form is unfrozen
            // on both the success path and the error path.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // The "Load" value is set to "1" only after the reload has been attempted, and
            // failures are ignored.
            try{tempForm.DataSources.UserDataSources.Item("Load").Value="1";}catch(Exception){}
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IIngredientClassificationType tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // CanDelete decides whether deletion is allowed. A false result cancels the delete
                // and shows the object's ErrorDescription.
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)tempUdo).ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, a new object reads the form and then writes itself back, so the
        /// form shows what the object produces.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                // Forms in view mode keep that mode. Every other mode is set to OK, so the freshly
                // loaded record is not left in an edit mode.
                if(tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx equals "DORBEFEN_IgdClTp" are handled. This is
        /// the same identifier given to the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
