/*
 * Checks and refreshes Work Registration documents on a form around SAP Business One data events.
 * Each handler builds a new IWorkRegistration through UdoFactoryClass and fills it from the form
 * with LoadFromForm. It then either checks the document before an add, update or delete, or writes
 * it back to the form after a load or update. A failed check or any exception shows a status bar
 * error and, for the before-events, cancels the action through SetBubbleEvent(false). An update is
 * split over two events: OnFormDataUpdateBefore stores the form and document in tempForm and
 * tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on a before-update call on the
 * same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_WorkReg" form type, which HandleEvent checks again.
    /// </summary>
    [EnableEvent("DORBEFEN_WorkReg")]
    class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// LoadToFormBeforeAdd returns false when the document must not be added; its
        /// ErrorDescription is then shown. The finally block unfreezes the form on every path,
        /// including exceptions.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var workReg = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO_WorkRegistration) as IWorkRegistration;
                (workReg as UIUDOBean).LoadFromForm(form);
                if (!(workReg as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { workReg.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { err.Message });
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
                // These are fields rather than locals because OnFormDataUpdateAfter later reloads
                // this same form from this same document.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO_WorkRegistration) as IWorkRegistration;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // On success the form is left frozen here and is unfrozen only in
                    // OnFormDataUpdateAfter; on failure it is unfrozen before the update is
                    // cancelled.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        tempForm.Freeze(false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                        SetBubbleEvent(false);
                    }

            }
            catch (System.Exception err)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { err.Message });
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from Add is swallowed, for example when the source already
                    // exists after an earlier update on this form, so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception) { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception err)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { err.Message });
                }

                try
                {
                    // This is set only after LoadToForm, so during the reload the source still
                    // holds its earlier value.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (System.Exception) { }

            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { err.Message });
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var workReg = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO_WorkRegistration) as IWorkRegistration;
                (workReg as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether deletion is allowed; when it is refused, its
                // ErrorDescription is shown and the delete is cancelled.
                if (!workReg.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { workReg.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { err.Message });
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
                var workReg = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO_WorkRegistration) as IWorkRegistration;
                (workReg as UIUDOBean).LoadFromForm(form);
                (workReg as UIUDOBean).LoadToForm(form);

                // A form in view mode keeps that mode; any other mode is set to OK, so the values
                // LoadToForm writes do not leave the form marked as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception err)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { err.Message });
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The PostSharp Log attribute logs each call to this filter.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_WorkReg" are handled.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
            return result;
        }
    }

}
