/*
 * Checks and refreshes the data events of one form type. Before an add, update or delete, it
 * builds a new document object from the form's current values through the factory and asks that
 * object whether the step may go ahead; if not, it shows a status-bar error and cancels the event.
 * After a load or update, it writes the document back into the form. An update spans two
 * callbacks, so the before step keeps the form and document in fields that the after step reads.
 * Exceptions are shown and registered, and in before-events they also cancel the operation.
 */
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Ingredients.IngredientClassification;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler() { }

        /// <summary>
        /// LoadToFormBeforeAdd returning false means the document rejected the add, and its
        /// ErrorDescription carries the reason. The form stays frozen while this runs, and the
        /// finally block unfreezes it whether the add passes, is cancelled or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                var UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                ((UIUDOBean)UDO).LoadFromForm(frm);

                if (!((UIUDOBean)UDO).LoadToFormBeforeAdd(frm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription);
                    // Turning bubbling off stops the add from going on to be saved.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { frm.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The add needs no follow-up work, so the after-add callback does nothing.
            return;
        }
        /// <summary>
        /// These fields are shared between OnFormDataUpdateBefore and OnFormDataUpdateAfter. Each
        /// update overwrites them. If the after callback runs without a prior before call, tempUdo
        /// is null, and calling LoadToForm on it throws into the catch below.
        /// </summary>
        Form tempForm;
        IIngredientClassification tempUdo;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by its UID through the application and kept in a field, so
                // the after-update callback reloads this same form.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                // LoadToFormBeforeUpdate returning false rejects the update, with the reason in
                // ErrorDescription, and the event is cancelled just as in the add path.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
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
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a user data source that already exists throws, and the empty catch
                // ignores that. From the second update on, only the value assignment further down
                // has any effect.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the error path, since there is no
                // finally here.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            try
            {
                // "Load" is set to "1" only after the reload attempt. Any failure while setting it
                // is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                var UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                ((UIUDOBean)UDO).LoadFromForm(frm);

                // Here the document's CanDelete decides whether the delete is allowed, not a
                // form-loading check. A false result cancels the delete and shows
                // ErrorDescription.
                if (!UDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", UDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { frm.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                var UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IgdClass) as IIngredientClassification;
                ((UIUDOBean)UDO).LoadFromForm(frm);
                ((UIUDOBean)UDO).LoadToForm(frm);

                // Once the data has been re-read into the form, the mode is set to OK so the
                // loaded values count as unchanged. A form in view mode keeps its mode.
                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    frm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { frm.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_IgdClass" are handled; all other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
