/*
 * Handles data events for forms whose type is exactly "DORBEFEN_EvalTemplate", the only type
 * HandleEvent accepts. Before an add or update, it creates a fresh expiry-date evaluation template
 * document, loads it from the form and asks it to prepare the form. If that fails, the event gets
 * a false bubble result with the error text. Both before-handlers store the document in the shared
 * bomUDO field, which OnFormDataUpdateAfter reuses, so it depends on an update-before call having
 * run first. Every handler freezes the form while it works and unfreezes it in finally.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                Form pForm;

                // Keeping the document in the field rather than a local makes this instance
                // available to the other handlers after this one returns.
                bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEvetT) as IExpiryDateEvalTemplate;
                pForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form redrawing while it is read and written. The finally
                    // below unfreezes it even when loading throws.
                    pForm.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(pForm, true);
                    // A false result means the document refused the add, and its ErrorDescription
                    // supplies the message passed with the false bubble result.
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(pForm))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                }
                catch (Exception err)
                {
                    // Exceptions from loading become a false bubble result carrying the message,
                    // rather than propagating to the caller.
                    SetBubbleEvent(false, err.Message);
                }
                finally
                {
                    pForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form pForm;


                // This overwrites the field, so the later update-after handler writes back from
                // this instance.
                bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEvetT) as IExpiryDateEvalTemplate;
                pForm = businessObjectInfo.CurrentForm;

                try
                {
                    pForm.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(pForm, true);
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(pForm))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                }
                catch (Exception err)
                {
                    SetBubbleEvent(false, err.Message);
                }
                finally
                {
                    pForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form pForm;
                pForm = businessObjectInfo.CurrentForm;
                pForm.Freeze(true);

                try
                {
                    // Only a successful update reloads the form. After a failed one, the form is
                    // left as it is, apart from unfreezing.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(pForm);
                        // OK mode after reloading marks the form as unchanged.
                        pForm.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when the "Load" user data source does not exist yet. The
                            // catch then adds it as a short number and sets the same value.
                            pForm.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                        catch
                        {
                            pForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            pForm.DataSources.UserDataSources.Item("Load").Value = "5";

                        }


                    }
                }
                finally
                {
                    pForm.Freeze(false);

                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This local shadows the field, so loading a record leaves the field's instance
                // from the last add or update untouched.
                IExpiryDateEvalTemplate bomUDO;
                
                Form pForm;
                bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEvetT) as IExpiryDateEvalTemplate;
                pForm = businessObjectInfo.CurrentForm;
                try
                {
                    pForm.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(pForm, false);
                    (bomUDO as UIUDOBean).LoadToFormAfterLoad(pForm);


                }
                catch
                {
                    throw;
                }
                finally
                {

                    // If the form is left in update mode, it is reset to OK mode. This runs even
                    // when loading threw.
                    if (pForm.Mode == BoFormMode.fm_UPDATE_MODE)
                        pForm.Mode = BoFormMode.fm_OK_MODE;
                    pForm.Freeze(false);
                }

            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // string.Equals here is ordinal and case-sensitive, so only an exact form type
                // match is handled.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");

            }
            catch
            {
                throw;
            }
        }
    }
}
