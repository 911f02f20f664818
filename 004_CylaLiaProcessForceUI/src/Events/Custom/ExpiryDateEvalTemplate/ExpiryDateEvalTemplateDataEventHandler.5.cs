/*
 * Handles the data events of the "DORBEFEN_EvalTemplate" form. Before an add or update it builds
 * an expiry date evaluation template document and fills it from the form. If the document's
 * before-add or before-update step returns false or throws, the operation is cancelled with that
 * error text. The document is kept in the bomUDO field, so the update-after handler reuses the one
 * that update-before created. Each data handler freezes the form while working and unfreezes it in
 * finally.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    /// <summary>
    /// The attribute and HandleEvent name the same form type string, so a change to one must be
    /// matched in the other.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The document goes into the bomUDO field, which OnFormDataUpdateAfter later
                // reads.
                bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.et_ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                Form Form = businessObjectInfo.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    (bomUDO as API.Core.UIUDOBean).LoadFromForm(Form, true);
                    // A false result cancels the add through SetBubbleEvent and passes the
                    // document's ErrorDescription as the message.
                    if (!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(Form))
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                }
                catch (Exception e)
                {
                    // An exception while loading or validating also cancels the add with its
                    // message instead of propagating.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unfreezing in finally lets the form redraw even when validation fails or
                    // throws.
                    Form.Freeze(false);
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
                // Each update replaces the field with a new document, so the after-update step
                // writes back the data from the latest update.
                bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.et_ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                Form Form = businessObjectInfo.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    (bomUDO as API.Core.UIUDOBean).LoadFromForm(Form, true);
                    if (!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeUpdate(Form))
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    Form.Freeze(false);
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
                Form Form = businessObjectInfo.CurrentForm;
                Form.Freeze(true);
                try
                {
                    // After a failed update the form is left unchanged and nothing is written
                    // back.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as API.Core.UIUDOBean).LoadToForm(Form);
                        // The form goes back to OK mode because its contents were just written
                        // back from the saved document.
                        Form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when the "Load" user data source does not exist yet; the
                            // catch then creates it as a short number and sets it, so the value
                            // ends up 5 either way.
                            Form.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                        catch
                        {
                            Form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            Form.DataSources.UserDataSources.Item("Load").Value = "5";
                        }
                    }
                }
                finally
                {
                    Form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This local variable shadows the bomUDO field, so a load leaves the document kept
                // for OnFormDataUpdateAfter untouched.
                IExpiryDateEvalTemplate bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.et_ExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    (bomUDO as API.Core.UIUDOBean).LoadFromForm(Form);
                    (bomUDO as API.Core.UIUDOBean).LoadToFormAfterLoad(Form);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // If writing values back left the form in update mode, it is reset to OK so a
                    // freshly loaded record does not show as changed.
                    if (Form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        Form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    Form.Freeze(false);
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
                // Only this exact form type is handled, because string.Equals compares ordinally
                // and is case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
