/*
 * Checks and refreshes work-registration documents before the platform adds, updates or deletes
 * one, and after it loads one. Each handler builds a temporary work-registration object from the
 * factory, fills it from the form, and lets it check or rewrite the form. A failed check or an
 * exception shows a status-bar error and cancels the event. Update is split over two events: the
 * before-handler stores the form and object in the tempForm and tempUdo fields, and the
 * after-handler reuses them, so it depends on the before-handler having run.
 */
using System;
using System.Windows.Forms;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Exceptions;


namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    partial class WorkRegistrationDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler() : base()
        {
        }

        /// <summary>
        /// When LoadToFormBeforeAdd returns false, the add is cancelled and the object's
        /// ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while the object reads and rewrites it,
                // and the finally block unfreezes it on every path.
                form.Freeze(true);

                IWorkRegistration tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TWorkReg) as IWorkRegistration; 

                (tempUdo as UIUDOBean).LoadFromForm(form);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The form and object go into fields, not locals. On success the form stays frozen, so
        /// OnFormDataUpdateAfter can load the same object back into it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TWorkReg) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Does not rebuild anything from businessObjectInfo, and relies on the fields set by
        /// OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The empty catch ignores a failed Add, for example when the source already
                    // exists from an earlier update, so the reload still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen whether the reload succeeds or fails, and a reload
                    // error is only shown on the status bar.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }

                try
                {
                    // "Load" is set to "2" only after the reload, and any failure here is ignored
                    // like the Add above.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (Exception)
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IWorkRegistration tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TWorkReg) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(form);

                // CanDelete decides whether the delete may go ahead; if it returns false, the
                // object's ErrorDescription is shown and the delete is cancelled.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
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
                IWorkRegistration tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_TWorkReg) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // After the object writes its values back, a form in any mode except view mode is
                // set to OK mode, while a form in view mode keeps its mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Errors here only show a message, and the bubble flag is not cleared.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals the string in the EnableEvent attribute are
            // handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
