/*
 * Checks and refreshes batch template forms around the add, update, delete and load data events.
 * Each handler freezes the form and builds a batch template document through UdoFactoryClass. It
 * copies the form into that document and lets the document check or rewrite the form, then
 * unfreezes the form. A false bubble-event result, carrying the document's error text or the
 * exception message, stops the form action. The update pair shares state: OnFormDataUpdateBefore
 * stores its document in udo, and OnFormDataUpdateAfter writes that same object back to the form,
 * so the before handler must run first.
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
        {
        }

        /// <summary>
        /// Declares a local udo, so the add path leaves the instance shared by the update handlers
        /// untouched.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while many fields change, and the finally block
                // unfreezes the form even when loading or validation throws.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd both checks the document and may write into the form; a
                // false result cancels the add with the document's own message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Assigns the shared udo rather than a local, because OnFormDataUpdateAfter reads
                // this instance back.
                udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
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
            try
            {
                // There is no catch here, so an exception from LoadToForm propagates after the
                // finally unfreezes the form, instead of becoming a bubble-event result.
                form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the "Load" user data source does not exist yet, so the
                    // catch creates it as a short number of size 5 and then sets it to "0"; on a
                    // form that already has it, the first branch succeeds.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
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
            Form form = businessObjectInfo.CurrentForm;
            IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete sets the bubble event; on success the handler leaves it
                // unchanged.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Round-trips the loaded record through a new document: LoadFromForm reads the
                // form and LoadToForm writes the document's view back.
                var document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_BatchTemplate are handled here. The comparison is exact and
            // case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}
