/*
 * Handles SAP Business One UI data events for forms of type DORBEFEN_EvalTemplate, using an
 * expiry-date eval template document from the factory. Before an add or update, the form's values
 * are loaded into a new document, and the event is cancelled with an error if the document's check
 * fails. After a successful update, the form is refilled from the bomUDO document created in the
 * before-update handler, so that handler must have run first. After a load, a separate document
 * refreshes the form. Every handler freezes the form and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using NLog;
using SAPbouiCOM;
using PBusinessObjectInfo = CylaLia.Core.UI.Events.PBusinessObjectInfo;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cpfExpiryDateEvalTemplateBill) as IExpiryDateEvalTemplate;


            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)bomUDO).LoadFromForm(form, true);
                // A false result cancels the add and shows the document's ErrorDescription to the
                // user.
                if (!((UIUDOBean)bomUDO).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, ((IUDOBean)bomUDO).ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, reporting its message instead of
                // propagating.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This replaces bomUDO, and OnFormDataUpdateAfter later reads this same instance.
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cpfExpiryDateEvalTemplateBill) as IExpiryDateEvalTemplate;


            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)bomUDO).LoadFromForm(form, true);
                if (!((UIUDOBean)bomUDO).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, ((IUDOBean)bomUDO).ErrorDescription);
            }
            catch (Exception ex)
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
                // On a failed update the form is left as it is and only unfrozen.
                if (businessObjectInfo.ActionSuccess)
                {
                    ((UIUDOBean)bomUDO).LoadToForm(form);
                    // Setting OK mode after LoadToForm leaves the form with no pending changes.
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws if the "Load" user data source does not exist yet; the catch
                        // then adds it as a short number and sets the same value.
                        form.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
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
            // This uses a local document rather than bomUDO, so loading does not replace the
            // document the update handlers share.
            var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.cpfExpiryDateEvalTemplateBill) as IExpiryDateEvalTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)bean).LoadFromForm(form);
                ((UIUDOBean)bean).LoadToFormAfterLoad(form);
            }
            catch
            {
                // The bare rethrow keeps the original stack trace, and the finally block still
                // runs.
                throw;
            }
            finally
            {
                // Only update mode is reset to OK; add, find or OK mode is left unchanged.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

                form.Freeze(false);
            }
        }

        /// <summary>
        /// The match is an exact, case-sensitive string comparison.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_EvalTemplate are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
        }
    }
}
