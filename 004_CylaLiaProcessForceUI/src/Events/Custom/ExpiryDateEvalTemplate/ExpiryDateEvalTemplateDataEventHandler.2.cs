/*
 * Validates the expiry date evaluation template form on SAP Business One data events and writes
 * data back to it. Before an add or update, a new document object is filled from the form and
 * asked to prepare it; if that fails or throws, the event is cancelled with the object's error
 * text or the exception message. After a successful update, the object stored in the shared bomUDO
 * field by the update-before handler writes its data back to the form. After a load, a separate
 * local object does the same read-and-prepare pass. Each handler freezes the form while it works
 * and unfreezes it in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    using CylaLia.Core.UI.Attributes;
    using Core.UI.Events;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent
    {
        public ExpiryDateEvalTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The object goes into the bomUDO field rather than a local, so it stays available
            // after this handler; each add or update replaces the object stored by the previous
            // event.
            bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ExpiryDateEvalTemplate) as API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // Passing false to SetBubbleEvent stops the add and shows the object's error
                    // description.
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // An exception is also turned into a cancelled event that carries its message, so
                // the add does not go ahead.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ExpiryDateEvalTemplate) as API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                // This follows the same flow as the add path but uses the update-specific
                // preparation step.
                if (!(bomUDO as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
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
            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);

            try
            {
                // When the update failed, the form is not changed and is only unfrozen.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as API.Core.UIUDOBean).LoadToForm(form);
                    // Switching to OK mode after the reload shows the form as matching the saved
                    // record.
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "5";
                    }
                    catch
                    {
                        // If the "Load" user data source is not yet on the form, Item throws, so
                        // this adds it as a short number and then sets the value.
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
            // A local object is used here, so a load does not overwrite the bomUDO field that the
            // update handlers depend on.
            API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate bom = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ExpiryDateEvalTemplate) as API.Documents.ExpiryDateEvalTemplate.IExpiryDateEvalTemplate;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bom as API.Core.UIUDOBean).LoadFromForm(form);
                (bom as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch
            {
                throw;
            }
            finally
            {
                // This runs even when the load failed, so a form left in update mode is put back
                // to OK mode before it is unfrozen.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The case-sensitive match limits these handlers to the one form type named in the
            // EnableEvent attribute.
            bool ok = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
            return ok;
        }
    }
}
