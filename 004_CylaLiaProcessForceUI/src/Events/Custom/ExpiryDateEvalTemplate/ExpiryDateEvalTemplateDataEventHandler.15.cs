/*
 * Handles data events for forms of type DORBEFEN_EvalTemplate. Before an add or update, it builds
 * a fresh template object through the factory, fills it from the form and runs its pre-add or
 * pre-update step. A false result or an exception cancels the event, with the object's
 * ErrorDescription or the exception text as the message. The update-before handler stores its
 * object in bomUDO, and OnFormDataUpdateAfter reads that field back, so the two must run in that
 * order. The after-load handler uses a local object instead.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using CylaLia.ProcessForce.UI.Events.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
        {

        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (this.bomUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // LoadFromForm runs first so that LoadToFormBeforeAdd works on the values
                // currently on the form.
                if (!(this.bomUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false, this.bomUDO.ErrorDescription);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally means the form is released even when loading throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Replacing bomUDO here means OnFormDataUpdateAfter works on the object filled for
            // this update, not one left from an earlier add.
            this.bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (this.bomUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(this.bomUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    this.SetBubbleEvent(false, this.bomUDO.ErrorDescription);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Does nothing when the update failed. Otherwise it writes bomUDO back to the form and
        /// sets OK mode.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {

                    (this.bomUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when no "Load" data source exists yet. The catch then adds
                        // it as a short number and sets it, so both paths end with the value "5".
                        form.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A local object keeps this load from overwriting bomUDO, which the update-after
            // handler relies on.
            IExpiryDateEvalTemplate template = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (template as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (template as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch
            {
                // Rethrowing keeps the original exception, and the finally block still resets the
                // mode and unfreezes the form.
                throw;
            }
            finally
            {
                // Only update mode is changed to OK mode; every other mode is left as it is.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This must match the form type named in the EnableEvent attribute. The comparison is
            // case-sensitive, and a null FormTypeEx would throw.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
        }
    }
}
