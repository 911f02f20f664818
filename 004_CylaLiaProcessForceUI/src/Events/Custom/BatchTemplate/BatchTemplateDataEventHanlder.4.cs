/*
 * Checks and refreshes Batch Template forms around data events. Before add and update it builds a
 * BatchTemplate document through UdoFactoryClass, fills it from the form and lets it write back;
 * if that step fails, it passes false and the document's error text to SetBubbleEvent. Before
 * delete it asks the document whether deletion is allowed, and after load and after update it
 * writes document data back to the form. OnFormDataUpdateBefore stores its document in the shared
 * udo, which OnFormDataUpdateAfter reuses, so the before-update handler must run first. Each
 * handler freezes the form and unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate

{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            // This local udo hides the shared one, so an add leaves alone the document that
            // OnFormDataUpdateAfter reads.
            IBatchTemplate udo;
            try
            {
                oForm.Freeze(true);
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(oForm);
                // A false result means the document rejected the form data, and its
                // ErrorDescription becomes the message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    this.SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception also passes false with its message; a null from the as casts ends
                // up here as a NullReferenceException.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the form never stays frozen.
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // This assigns the shared udo instead of a local, so the after-update handler can
                // write back this same instance.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(oForm);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    this.SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            // With no catch here, exceptions reach the caller after the finally block unfreezes
            // the form.
            try
            {
                oForm.Freeze(true);
                (udo as UIUDOBean)
               .LoadToForm(oForm);

                try
                {
                    // Item throws when the Load data source does not exist yet; the catch then
                    // creates it as a short number of size 5 and sets it.
                    oForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
            try
            {
                oForm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(oForm);
                // SetBubbleEvent is only called when CanDelete fails.
                if (!((IUDOBean)udo).CanDelete())
                    this.SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // A fresh local document reads from the form and writes back to it, leaving the
                // shared udo untouched.
                IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(oForm);
                (udo as UIUDOBean).LoadToForm(oForm);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals does an ordinal, case-sensitive match, so only this exact form type is
            // handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}
