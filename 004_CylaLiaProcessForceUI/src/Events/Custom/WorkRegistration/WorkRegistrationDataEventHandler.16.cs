/*
 * Handles data events for work registration forms in the SAP Business One UI. Before an add,
 * update or delete, a handler builds a work registration object from the factory, fills it from
 * the form and runs a check. If the check fails or an exception is thrown, it shows a status-bar
 * error and calls SetBubbleEvent(false). An update spans two calls: OnFormDataUpdateBefore keeps
 * the form and object in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them to write back
 * to the form. HandleEvent returns true only for forms whose FormTypeEx is "DORBEFEN_WorkReg".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.WorkCenters;
using CylaLia.ProcessForce.API.Documents.WorkOrder;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using CylaLia.ProcessForce.UI.Structures.Tools.Bubble;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    internal partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {
        public WorkRegistrationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // The form is frozen while the object reads from it and writes to it, and the
                // finally block unfreezes it on every path.
                form.Freeze(true);
                var oUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptWorkRegistration) as IWorkRegistration;
                (oUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // A false result means the pre-add check failed, and the message shown is taken
                // from the object's ErrorDescription.
                if (!(oUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", oUDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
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
                // These are fields rather than locals so that OnFormDataUpdateAfter works on the
                // same form and object, which means it depends on this handler having run first.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptWorkRegistration) as IWorkRegistration;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);

                // Freeze(false) runs only on the failure and exception paths, so on success the
                // form stays frozen until OnFormDataUpdateAfter unfreezes it.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from adding the "Load" user data source is ignored, so the
                // write-back below runs either way.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception e) { }
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // Both branches unfreeze, which ends the freeze begun in OnFormDataUpdateBefore; a
                // failed write-back is only reported and calls no SetBubbleEvent.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
            try
            {
                // "Load" is set to "2" only after the write-back has been tried, and an exception
                // here is also ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception e) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var oUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptWorkRegistration) as IWorkRegistration;
                (oUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // The delete check is CanDelete on the IUDOBean interface, and unlike add and
                // update nothing is written back to the form.
                if (!(oUDO as CylaLia.ProcessForce.API.Core.IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", oUDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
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
                // After a record loads, the object reads the form and then writes back to it with
                // LoadToForm.
                var oUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptWorkRegistration) as IWorkRegistration;
                (oUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (oUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // A form in view mode keeps that mode, while any other mode, such as update mode,
                // is set to OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load failures are only reported, with no SetBubbleEvent call.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This string is the same one given to the EnableEvent attribute on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }
    }
}
