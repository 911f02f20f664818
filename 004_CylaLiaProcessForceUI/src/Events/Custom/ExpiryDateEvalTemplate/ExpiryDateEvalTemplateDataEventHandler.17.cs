/*
 * Checks and writes back expiry date evaluation template data whenever a form of type
 * "DORBEFEN_EvalTemplate" is added, updated or loaded. Each Before or Load handler creates a fresh
 * template document, fills it from the form and then runs a stage-specific load back into the
 * form. Every handler freezes the form while it works. The field bomUDO links the update handlers:
 * OnFormDataUpdateBefore sets it, and OnFormDataUpdateAfter reads it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// If LoadToFormBeforeAdd returns false, or any step throws, this calls
        /// SetBubbleEvent(false, ...) with the document's error text or the exception message; the
        /// Before stage is where SAP lets an event be stopped.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;

                var pSAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing first means the reads and writes below happen without redraws, and
                    // the finally block always unfreezes the form, even when loading throws.
                    pSAPForm.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(pSAPForm, freeze: true);

                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(pSAPForm))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    pSAPForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore but uses the update check. It keeps the document in the
        /// bomUDO field, which OnFormDataUpdateAfter then uses to write values back to the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;

                var pSAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    pSAPForm.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(pSAPForm, freeze: true);

                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(pSAPForm))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    pSAPForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing when the update failed. On success it loads the document kept by
        /// OnFormDataUpdateBefore back into the form and puts the form in OK mode. If that field is
        /// still null, the LoadToForm call throws.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(form);
                        form.Mode = BoFormMode.fm_OK_MODE;
                        // Reading the "Load" user data source with Item throws when the source
                        // does not exist. The catch then adds it as a short number and sets the
                        // same value, so both paths end with "Load" set to "5".
                        try
                        {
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This local variable hides the bomUDO field, so loading a record leaves alone the
            // document that the update handlers share.
            IExpiryDateEvalTemplate bomUDO = null;

            try
            {
                bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                var pSAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    pSAPForm.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(pSAPForm);
                    (bomUDO as UIUDOBean).LoadToFormAfterLoad(pSAPForm);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Loading values into the form can leave it in update mode. Setting OK mode
                    // here stops an unchanged record from showing as edited.
                    if (pSAPForm.Mode == BoFormMode.fm_UPDATE_MODE) pSAPForm.Mode = BoFormMode.fm_OK_MODE;
                    pSAPForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The handlers above run only for this form type, the same string that the EnableEvent
        /// attribute uses.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
