/*
 * Handles data events for the form type checked in HandleEvent, passing each add, update and load
 * through an expiry date evaluation template document object. Before add and before update, a new
 * document is created and filled from the form, and a false result from its before-add or
 * before-update step cancels the event with the document's error text. After a successful update,
 * the instance stored in the shared bomUDO field by the before-update handler is written back to
 * the form, so those two handlers depend on running in that order on the same handler object.
 * Every handler freezes the form while it works.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.udoExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add with the document's own error text. An exception
                // goes to the catch instead and cancels with the exception message.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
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
                // This runs after success, failure or an exception, so the freeze from the try
                // block is always released.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The document is stored in the field, not a local, because OnFormDataUpdateAfter
            // writes this same instance back to the form.
            bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.udoExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);

                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                // If the update failed, nothing is written back and the mode is left unchanged.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);
                    form.Mode = BoFormMode.fm_OK_MODE;

                    try
                    {
                        // Assigning throws if the form has no "Load" data source yet. The catch
                        // then creates it as a short number and sets it again, so the value ends
                        // as "5" either way.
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
            IExpiryDateEvalTemplate evalTemplate = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.udoExpiryDateEvalTemplate) as IExpiryDateEvalTemplate;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (evalTemplate as UIUDOBean).LoadFromForm(form);
                (evalTemplate as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch
            {
                // Rethrowing keeps the original exception, and the finally block still resets the
                // mode and unfreezes the form.
                throw;
            }
            finally
            {
                // Only update mode is switched back to OK. Other modes, such as add, are left as
                // they are.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive comparison, so any other form type is not handled
            // here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
        }
    }
}
