/*
 * Handles data events for the "DORBEFEN_WorkReg" form, checking each change through a work
 * registration document built from the form's contents. Before an add, update or delete, a failed
 * check or an exception shows a status bar error and calls SetBubbleEvent(false) to stop the
 * operation. An update spans two events that share the fields tempForm and tempUdo. The before
 * handler fills them and leaves the form frozen, and the after handler writes tempUdo back and
 * unfreezes it. After a load, the document is written back to the form and the form is put in OK
 * mode unless it is in view mode.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler() : base()
        {
        }

        /// <summary>
        /// LoadToFormBeforeAdd returning false means the add is refused, and the document's
        /// ErrorDescription explains why. The finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IWorkRegistration dataObject;
                dataObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WORK_REG) as IWorkRegistration;
                (dataObject as API.Core.UIUDOBean).LoadFromForm(form);

                if (!(dataObject as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", dataObject.ErrorDescription);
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
                // Kept in fields rather than locals because OnFormDataUpdateAfter reads the same
                // form and document back.
                tempForm = businessObjectInfo.CurrentForm;
                // The form stays frozen across the update; it is unfrozen here when the update is
                // refused or fails, or in OnFormDataUpdateAfter.
                tempForm.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WORK_REG) as IWorkRegistration; 
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // On refusal the form is unfrozen here, because OnFormDataUpdateAfter, which would
                // otherwise unfreeze it, is not relied on after a cancelled update.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Adding "Load" throws if the form already has it, for example after an earlier
                // update. The empty catch lets the update go on either way.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);

            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
           
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2"; //Colapse datasource to prevent crashes after closing the WR form and on sap close
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Whether the record may be deleted is decided by CanDelete on a document loaded from the
        /// current form contents.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IWorkRegistration dataObject;
                dataObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WORK_REG) as IWorkRegistration;
                (dataObject as API.Core.UIUDOBean).LoadFromForm(form);

                if (!dataObject.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", dataObject.ErrorDescription);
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


        /// <summary>
        /// After a load no check is made; the document is built from the form and written straight
        /// back to it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IWorkRegistration dataObject;
                dataObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.WORK_REG) as IWorkRegistration;
                (dataObject as API.Core.UIUDOBean).LoadFromForm(form);

                (dataObject as API.Core.UIUDOBean).LoadToForm(form);

                // View mode is kept; any other mode becomes OK mode once the form has been
                // refilled.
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

        /// <summary>
        /// Returns true only for business object events from forms of type "DORBEFEN_WorkReg".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
