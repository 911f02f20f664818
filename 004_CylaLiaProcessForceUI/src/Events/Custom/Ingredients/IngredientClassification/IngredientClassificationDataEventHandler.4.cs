/*
 * Handles data events of the DORBEFEN_IgdClass form by building an ingredient classification
 * object from the factory, filling it from the form, and letting it check or rework the data
 * around add, update, delete and load. Each handler shows failures on the status bar and registers
 * them with the exception handler. On before-events it also calls SetBubbleEvent(false) so the
 * action is cancelled. The update pair shares state: OnFormDataUpdateBefore stores the form and
 * object in tempForm and tempUdo, and OnFormDataUpdateAfter reads them back, so it relies on the
 * before-event having run first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Tools;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler() { }

        /// <summary>
        /// Checks a new record before it is added: LoadToFormBeforeAdd returning false refuses the
        /// add, and the object's ErrorDescription supplies the reason shown to the user.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form udoForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the object reads and writes the form; the finally
                // block thaws it on every path, errors included.
                udoForm.Freeze(true);

                // A fresh object is made for each event, so nothing from earlier events carries
                // into the check.
                IIngredientClassification udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                (udo as UIUDOBean).LoadFromForm(udoForm);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(udoForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception err)
            {
                // An exception blocks the add as well, so a failed check never lets the record
                // through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", err.Message);
                ExceptionHandler.RegisterError(err.Message, true, err);
                this.SetBubbleEvent(false);
            }
            finally
            {
                udoForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by its UID and kept in tempForm together with tempUdo, so
                // that OnFormDataUpdateAfter can reuse this same object after the save.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", err.Message);
                ExceptionHandler.RegisterError(err.Message, true, err);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a one-digit user data source named Load; the empty catch lets this pass
                // when the add fails, for instance because an earlier update on the same form
                // already added it.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            // Writes the object kept from OnFormDataUpdateBefore back into the form once the
            // update is done.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception err)
            {
                // The form is thawed in both branches because this block has no finally.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", err.Message);
                ExceptionHandler.RegisterError(err.Message, true, err);
            }
            try
            {
                // Sets Load to 1 after the reload; any failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletion goes ahead only when CanDelete on an object filled from the form returns true;
        /// otherwise, or on an exception, the delete is cancelled and the reason shown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form udoForm = businessObjectInfo.CurrentForm;
            try
            {
                udoForm.Freeze(true);

                IIngredientClassification udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                (udo as UIUDOBean).LoadFromForm(udoForm);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", err.Message);
                ExceptionHandler.RegisterError(err.Message, true, err);
                this.SetBubbleEvent(false);
            }
            finally
            {
                udoForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the object reads it from the form and writes itself back, so the
        /// form shows what the object produces.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form udoForm = businessObjectInfo.CurrentForm;
            try
            {
                udoForm.Freeze(true);

                IIngredientClassification udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                (udo as UIUDOBean).LoadFromForm(udoForm);
                (udo as UIUDOBean).LoadToForm(udoForm);
                // OK mode marks the freshly loaded record as unchanged; a form in view mode keeps
                // its mode.
                if (udoForm.Mode != BoFormMode.fm_VIEW_MODE)
                    udoForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception err)
            {
                // Load errors are only reported and registered; this handler does not change the
                // bubble event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", err.Message);
                ExceptionHandler.RegisterError(err.Message, true, err);
            }
            finally
            {
                udoForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_IgdClass are handled; data events from every other form are
            // passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
