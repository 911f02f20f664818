/*
 * Checks and refreshes Work Registration form data around SAP Business One add, update, delete and
 * load events. Each handler builds a Work Registration object from the factory, fills it from the
 * form, and lets it validate or rewrite the form. A failed check or an exception shows a
 * status-bar error and calls SetBubbleEvent(false) to stop the operation. The update handlers
 * share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter. HandleEvent limits all of this to the DORBEFEN_WorkReg form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]

    partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler() : base() { }

        /// <summary>
        /// Runs before a new record is saved and cancels the add when the form contents fail the
        /// object's pre-add step.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IWorkRegistration workRegistration = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.wtWorkRegistration) as IWorkRegistration;
                (workRegistration as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd both checks the data and may write back to the form, and its
                // false result is the only non-exception way the add is blocked, with the object's
                // ErrorDescription as the message.
                if (!(workRegistration as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", workRegistration.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // The finally unfreezes the form on every path, including when the add is
                // cancelled or an exception is thrown.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are kept in fields rather than locals so that
                // OnFormDataUpdateAfter can reload the same object into the same form after the
                // update.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.wtWorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // On success the form is left frozen on purpose and is only unfrozen in
                // OnFormDataUpdateAfter, so this method has no finally and each failure path
                // unfreezes it by hand.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }


        }
        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back into the form, then unfreezes
        /// it, and relies on tempForm and tempUdo having been set there.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure from adding the "Load" user data source is ignored and the method
                // goes on, so the source may or may not be created here.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
            try
            {
                // After the reload the "Load" source is set to "2", and a failure here is also
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs before a delete and stops it when CanDelete returns false for the object filled
        /// from the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IWorkRegistration workRegistration = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.wtWorkRegistration) as IWorkRegistration;
                (workRegistration as UIUDOBean).LoadFromForm(form);
                if (!workRegistration.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", workRegistration.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Refreshes a just-loaded record by passing the form data through the object and back into
        /// the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IWorkRegistration workRegistration = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.wtWorkRegistration) as IWorkRegistration;
                (workRegistration as UIUDOBean).LoadFromForm(form);

                (workRegistration as UIUDOBean).LoadToForm(form);
                // A form in view mode keeps that mode, while any other mode is set to OK mode
                // because writing the form again would otherwise leave it looking changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;

                }


            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {

                form.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool Result = false;

            // Only events from the DORBEFEN_WorkReg form type are handled; every other form returns
            // false.
            Result = businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";

            return Result;
        }
    }
}
