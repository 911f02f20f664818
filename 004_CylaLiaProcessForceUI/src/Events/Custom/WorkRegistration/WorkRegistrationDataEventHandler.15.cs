/*
 * Checks and refreshes work registration forms around the add, update, delete and load data
 * events. Each handler gets a work registration document from the factory, fills it from the form,
 * then either runs a check whose failure shows a status bar error and cancels the event with
 * SetBubbleEvent(false), or writes the document back to the form. Update is split over two
 * handlers that share the tempForm and tempUdo fields, so the after handler relies on the before
 * handler having run for the same form. HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler()
        {

        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false or when any step throws; the
        /// finally block unfreezes the form on both outcomes.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // The as cast gives null if the factory returns some other type; the UIUDOBean
                // call on the next line would then throw and land in the catch, cancelling the
                // add.
                IWorkRegistration udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                ((UIUDOBean)udo).LoadFromForm(form);
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription);
                    // Returning false from the bubble event stops the add from going on, after the
                    // document's ErrorDescription has been shown.
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {


            try
            {
                // tempForm and tempUdo are kept in fields so OnFormDataUpdateAfter can reuse them.
                // The form stays frozen on success and is unfrozen only by the after-update
                // handler, or below when the update is cancelled or fails.
                tempForm = businessObjectInfo.CurrentForm;

                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // On a false result the form is unfrozen here, because the after handler that
                // would normally do it may not run for a cancelled update.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }

        }
        /// <summary>
        /// Reuses the document built before the update to refill the form; failures here are only
        /// shown on the status bar, with no SetBubbleEvent call.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


            try
            {
                // Adding the "Load" user data source throws when it already exists, so the empty
                // catch lets later updates on the same form continue.
                try { tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1); } catch { }
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
            // Runs after both the success and the error path, so "Load" is set to "2" even when
            // LoadToForm failed.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "2"; } catch { }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IWorkRegistration udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                ((UIUDOBean)udo).LoadFromForm(form);
                // The form data is loaded first so CanDelete judges the document as it stands on
                // the form; only its result decides whether the delete is cancelled.
                if (!((IUDOBean)udo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IWorkRegistration udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
                // After a load the form is put in OK mode, except that a form in view mode keeps
                // that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_WorkReg are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
