/*
 * Handles data events of the batch template form. Before add, update and delete it builds a batch
 * template document from the form's contents. When a check fails, it cancels the action through
 * SetBubbleEvent with the document's error text. After load or update it writes a document back to
 * the form. The update-before handler stores its document in the udo field and the update-after
 * handler reuses it, so update-after depends on update-before having run first for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [Log]
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder:ApplicationDataEvent
    {

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redrawing while fields are read and written; the finally block
                // unfreezes even when an exception is thrown.
                form.Freeze(true);
                IBatchTemplate udo=UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and reports the document's ErrorDescription; true
                // lets the add continue.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                        SetBubbleEvent(true);
                }
            }
            catch (System.Exception e)
            {
                // Any exception cancels the add with its message instead of propagating to the
                // caller.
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
                // This assigns the udo field rather than a local, so OnFormDataUpdateAfter can
                // work with this same instance.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                        SetBubbleEvent(true);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false,e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Unlike the other handlers there is no outer catch here, so an exception from
            // LoadToForm leaves the method after the form is unfrozen.
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the "Load" user data source doesn't exist yet; the catch
                    // then adds it as a short number of size 5 and sets it to "0".
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch 
                {
                    form.DataSources.UserDataSources.Add("Load",BoDataType.dt_SHORT_NUMBER, 5);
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
            var udo=UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // The bubble event is set only when CanDelete refuses, so an allowed delete goes
                // on without an explicit SetBubbleEvent(true).
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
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
                // A fresh document reads the loaded form and writes itself back, refreshing the
                // form from its own values.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
            }

            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_BatchTemplate" reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }

    }
}
