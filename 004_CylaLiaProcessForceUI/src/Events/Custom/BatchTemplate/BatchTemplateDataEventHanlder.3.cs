/*
 * Handles data events for the batch template form; the EnableEvent attribute and HandleEvent pick
 * the form. Each handler freezes the form, builds an IBatchTemplate document from the factory,
 * copies the form into it, and then either checks it or writes it back, unfreezing in finally. A
 * false SetBubbleEvent, carrying the document's ErrorDescription or the exception message, stops
 * the add, update or delete. The update pair shares one document: OnFormDataUpdateBefore stores it
 * in udo and OnFormDataUpdateAfter reuses it, so the before handler must run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder()
        { }
        

        /// <summary>
        /// Before an add, LoadToFormBeforeAdd checks and prepares the form from the loaded
        /// document; a false result cancels the add with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds off redraws while many fields change; the finally block thaws the
                // form even when an exception is caught.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBATT) as IBatchTemplate;
                ((UIUDOBean)udo).LoadFromForm(form);
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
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

            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // This assigns the shared udo member, not a local, so OnFormDataUpdateAfter later
                // works on this same document.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBATT) as IBatchTemplate;
                ((UIUDOBean)udo).LoadFromForm(form);
                if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(form))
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
        /// <summary>
        /// Writes the document kept by the update-before handler back to the form, then resets the
        /// "Load" user data source to "0". There is no catch here, so errors reach the caller once
        /// the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)udo).LoadToForm(form);
                try
                {
                    // Item throws when "Load" does not exist yet, so the catch creates it as a
                    // short number of size 5 and sets it; later calls take the direct path.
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
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBATT) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(form);
                // Only a refusal sets the bubble flag; when CanDelete returns true the event is
                // left as it was.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // After a record loads, the document is filled from the form and written straight
                // back, so the form shows what LoadToForm produces from the loaded values.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBATT) as IBatchTemplate;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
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
            // Only forms whose FormTypeEx is exactly "DORBEFEN_BatchTemplate" are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}
