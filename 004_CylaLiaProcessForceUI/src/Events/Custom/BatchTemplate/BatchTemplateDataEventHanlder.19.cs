/*
 * Validates and refreshes batch template forms around their data events. Each handler freezes the
 * form, builds a batch template document through the factory and copies the form's values into it.
 * Depending on the event, it then asks the document to check an add, update or delete, or writes
 * the document back to the form. A false result or any caught exception cancels the event with a
 * message through SetBubbleEvent. The update handlers share the udo field: the before-update
 * handler fills it and the after-update handler reuses it, so they must run in that order.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public BatchTemplateDataEventHanlder()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form repainting while values are read and written; the
                // finally block always unfreezes it, even when loading or checking throws.
                form.Freeze(true);
                IBatchTemplate batchTemplate =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                ((UIUDOBean)batchTemplate).LoadFromForm(form);
                // LoadToFormBeforeAdd both checks the document and writes to the form; a false
                // result cancels the add with the document's own error text.
                if (!((UIUDOBean)batchTemplate).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, batchTemplate.ErrorDescription);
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
                // Stored in the udo field rather than a local so OnFormDataUpdateAfter can write
                // this same loaded document back to the form after the update.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // There is no catch here, so an exception from LoadToForm reaches the caller after
                // the form is unfrozen.
                form.Freeze(true);
                ((UIUDOBean)udo).LoadToForm(form);
                try
                {
                    // Resets the "Load" user data source to "0"; if this throws, the catch adds
                    // the source as a short number of size 5 and then sets it.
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
            IBatchTemplate batchTemplate =
                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)batchTemplate).LoadFromForm(form);
                // Only a failed CanDelete cancels the delete; on success the bubble flag is left
                // untouched. The document is created before the try, so a factory exception is not
                // caught here.
                if (!((UIUDOBean)batchTemplate).CanDelete())
                    SetBubbleEvent(false, batchTemplate.ErrorDescription);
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
                // Reads the newly loaded record into the document and then writes the document
                // back, so LoadToForm sets the form from that record.
                IBatchTemplate batchTemplate =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                ((UIUDOBean)batchTemplate).LoadFromForm(form);
                ((UIUDOBean)batchTemplate).LoadToForm(form);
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
        /// Limits this handler to forms whose FormTypeEx is exactly "DORBEFEN_BatchTemplate";
        /// string Equals here is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
    }
}
