/*
 * Validates serial-number template documents on the DORBEFEN_SerialTemplate form and keeps the
 * form in step with them during SAP Business One data events. The add, update and delete
 * before-handlers each get a document from the factory, fill it from the form and ask it whether
 * the action may go ahead. If the document says no, the event is refused with the document's error
 * description; if anything throws, it is refused with the exception message. The update handlers
 * share the udo member: OnFormDataUpdateBefore stores the document it checked, and
 * OnFormDataUpdateAfter writes that same instance back to the form, so it needs the before-handler
 * to have run first. The handlers that read or write the form freeze it and unfreeze it in
 * finally, even on early return.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Logging.PostSharp.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() : base()
        {
        }
        [LogFull]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Add takes the application's active form instead of businessObjectInfo.CurrentForm;
            // delete and load do the same.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Get Document and load data from the form
                ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Template_SerialNumber) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                
                // Now we have to check if document can be added...
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // A false result from LoadToFormBeforeAdd means the document rejected the add,
                    // so false and its ErrorDescription go to SetBubbleEvent to refuse it with
                    // that message.
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
                // Validation passed, so SetBubbleEvent is called with its defaults to let the add
                // go ahead.
                SetBubbleEvent();
            }
            catch (Exception e)
            {
                // An exception from creating, loading or validating the document also refuses the
                // add, with the exception text.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogFull]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogFull]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The document goes into the shared udo instead of a local so that
            // OnFormDataUpdateAfter can reuse this checked instance.
            try
            {
                form.Freeze(true);
                // Get Document and load data from the form
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Template_SerialNumber) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                
                // Now we have to check if document can be updated...
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
                SetBubbleEvent();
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
        [LogFull]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // There is no catch here, so an exception from LoadToForm propagates once the form is
            // unfrozen.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                (udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when no "Load" user data source exists yet. The catch then
                    // creates it as a short number of size 5 and sets the same value, so after the
                    // first update on a form only the try path runs.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogFull]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so an exception from the factory propagates
            // and is not turned into a refused delete.
            ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Template_SerialNumber) as ISerialTemplate;
            try
            {
                form.Freeze(true);
                // Get Document and load data from the form
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete judges the data just loaded from the form; false refuses the delete
                // with the document's error description.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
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
        
        [LogFull]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The freshly loaded record is read into a new document, which then writes itself
                // back to the form.
                ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Template_SerialNumber) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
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
        [LogFull]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is a case-sensitive ordinal match on FormTypeEx, so it returns false for any
            // other form type.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }

    }
}
