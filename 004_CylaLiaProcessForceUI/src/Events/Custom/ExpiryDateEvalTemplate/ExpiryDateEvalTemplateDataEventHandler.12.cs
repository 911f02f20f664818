/*
 * Keeps a UDO document object in step with the expiry date evaluation template form around its
 * database writes. Before an add or update, a fresh document is created from the factory and
 * filled from the form. It is then asked, through LoadToFormBeforeAdd or LoadToFormBeforeUpdate,
 * whether to go on, and a refusal stops the event with its error text. The after-update handler
 * reuses that same bomUDO instance, so it depends on the before-update handler having run first.
 * Each handler freezes the form while it works and unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    /// <summary>
    /// The attribute key is the same string HandleEvent compares against the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new document replaces bomUDO on every add, so nothing from an earlier form
                // action carries over.
                bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument("",
                    API.Core.ObjectTypes.otExpiryDateEvalTemplate) as API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate;

                Form SAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while values are copied; the finally block
                    // below undoes it even when loading throws.
                    SAPForm.Freeze(true);
                    (bomUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(SAPForm, true);

                    // A false result hands the document's ErrorDescription to SetBubbleEvent with
                    // false to block the add; an exception during loading takes the same path with
                    // its own message.
                    if (!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(SAPForm))
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument("",
                    API.Core.ObjectTypes.otExpiryDateEvalTemplate) as API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate;

                Form SAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    SAPForm.Freeze(true);
                    (bomUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(SAPForm, true);

                    // Mirrors the add path but calls LoadToFormBeforeUpdate; the bomUDO built here
                    // is the one OnFormDataUpdateAfter writes back into the form.
                    if (!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeUpdate(SAPForm))
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form SAPForm = businessObjectInfo.CurrentForm;
                SAPForm.Freeze(true);
                try
                {
                    // Only a successful update reloads the form from bomUDO and sets OK mode; on
                    // failure the form is just unfrozen.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(SAPForm);
                        SAPForm.Mode = BoFormMode.fm_OK_MODE;

                        #region Force system to update datasources etc
                        // Item throws when the "Load" user data source does not exist yet, so the
                        // catch creates it as a short number and then sets it to "5".
                        try
                        {
                            SAPForm.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                        catch
                        {
                            SAPForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            SAPForm.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                        #endregion
                    }
                }
                finally
                {
                    SAPForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate bomDoc;
            try
            {
                // A local document keeps a load from replacing bomUDO between an update's before
                // and after handlers.
                bomDoc = API.Core.Factory.UdoFactoryClass.CreateDocument("",
                    API.Core.ObjectTypes.otExpiryDateEvalTemplate) as API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate;

                Form SAPForm = businessObjectInfo.CurrentForm;
                try
                {
                    SAPForm.Freeze(true);
                    (bomDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(SAPForm);

                    (bomDoc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(SAPForm);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // This runs even if loading throws, so values written into the form do not
                    // leave it in update mode.
                    if (SAPForm.Mode == BoFormMode.fm_UPDATE_MODE)
                        SAPForm.Mode = BoFormMode.fm_OK_MODE;
                    SAPForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Equals here is a case-sensitive comparison, so any other form type returns false
                // and the handler is skipped.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
