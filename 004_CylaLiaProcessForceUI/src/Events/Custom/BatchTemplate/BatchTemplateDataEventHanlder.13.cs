/*
 * Checks and refreshes BatchTemplate forms around add, update, delete and load. Each handler
 * builds a BatchTemplate document through the factory and copies the form's values into it with
 * LoadFromForm. It then either checks that document or writes it back with LoadToForm. Failures go
 * to SetBubbleEvent(false, message), carrying the document's ErrorDescription or the exception
 * text. Updates need a fixed order: OnFormDataUpdateBefore stores the document in the udo field,
 * and OnFormDataUpdateAfter reuses that same object.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder :ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder() :base(){}
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The factory result is cast to both IBatchTemplate and UIUDOBean, so both casts
                // must hold for the calls below to work.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the document rejects the add; bubbling is
                // then stopped and its ErrorDescription is shown.
                if (!((udo as API.Core.UIUDOBean)).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This assigns the shared udo field rather than a local, so the document loaded
                // here is the one that OnFormDataUpdateAfter writes back.
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                if (!((udo as API.Core.UIUDOBean)).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((udo as API.Core.UIUDOBean)).LoadToForm(form);
                // Item throws when the "Load" user data source is absent; the catch then adds it
                // as a short number of size 5 and sets it, so both paths end with the value "0".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                // Only a refusal calls SetBubbleEvent; when CanDelete returns true, the handler
                // leaves the bubble state as it was.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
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
                // This reads the just-loaded form into a fresh document and writes it straight
                // back, so the document's LoadToForm logic runs after each load.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                ((udo as API.Core.UIUDOBean)).LoadToForm(form);
            }
            catch (Exception exception )
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_BatchTemplate reach these handlers; the comparison is exact
            // and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}
