/*
 * Checks and refreshes a serial-template form when its record is added, updated, deleted or
 * loaded, acting only for forms of type "DORBEFEN_SerialTemplate". Each handler gets a
 * serial-template document from the factory and copies the form's values into it. The document
 * then decides whether the data operation may go ahead, and its error text is reported when it may
 * not. The update pair shares the udo field: update-before fills it and update-after writes it
 * back to the form, so the after step needs the before step to have run first.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form repainting while values are read and written; the
                // finally block unfreezes it even when loading throws.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplateDocument) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd cancels the add, with the document's
                // ErrorDescription as the message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form)) SetBubbleEvent(false, udo.ErrorDescription);
                else SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception cancels the add and shows its message instead of letting it escape
                // the event.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document goes into the udo field rather than a local, so
                // OnFormDataUpdateAfter can write this same document back to the form.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplateDocument) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form)) SetBubbleEvent(false, udo.ErrorDescription);
                else SetBubbleEvent(true);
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
                (udo as UIUDOBean).LoadToForm(form);
                // On first use Item throws because the "Load" user data source does not exist yet,
                // so the catch adds it as a short number of length 5 and then sets it to 1.
                try
                {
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
                // With no catch here, an exception propagates after the form is unfrozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplateDocument) as ISerialTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, no bubble call is made here.
                if (!udo.CanDelete()) SetBubbleEvent(false, udo.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The form is read into a new document and then written back from it.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplateDocument) as ISerialTemplate;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of exactly this type are handled; the string comparison is
            // case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }
    }
}
