/*
 * Handles data events for forms of type DORBEFEN_EvalTemplate. Before an add or update, it builds
 * an expiry date evaluation template object from the form and lets that object check or adjust the
 * form, passing false to SetBubbleEvent when that fails. After a successful update, it writes the
 * object back and resets the form mode, and after a load it refreshes the form from a fresh
 * object. The add and update handlers set the bomUDO field, and the update-after handler reads it,
 * so that handler depends on an earlier before-update call.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent(@"DORBEFEN_EvalTemplate")]
    [ExtreemeLog]
    partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
            : base()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The new object is kept in the field rather than a local, so a later handler can
            // reach it.
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Redraw stays frozen while the object reads and writes the form, and the finally
                // block always unfreezes it, even when an exception is reported.
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form,true);
                // A false result means the object rejected the data, and its ErrorDescription
                // becomes the message sent with false.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is reported the same way as a failed check, using the exception's
                // message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }


        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Follows the same steps as the add handler but calls the update-specific check.
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                // Nothing is written back when the update failed, and the form is only unfrozen.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when the Load user data source does not exist yet, so the
                        // catch adds it as a short number and then sets the value.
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
            // This local shadows the field, so the object built here is not the one the
            // update-after handler uses.
            var bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form);
                (bomUDO as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs even when loading throws, so a form left in update mode by the refresh goes
                // back to OK mode.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals matches the form type ordinally and case-sensitively against the same
            // value given to EnableEvent.
            return businessObjectInfo.FormTypeEx.Equals(@"DORBEFEN_EvalTemplate");
        }
    }
}
