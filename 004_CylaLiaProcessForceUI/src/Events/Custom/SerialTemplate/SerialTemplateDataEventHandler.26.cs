/*
 * Validates serial-template data around the add, update, delete and load data events of forms
 * accepted by HandleEvent. Each handler freezes the form and builds a serial-template document
 * through the factory. It copies the form's values into that document, then validates them or
 * writes them back, and unfreezes the form in a finally block. Failed validation or an exception
 * cancels the event through SetBubbleEvent(false, message). The update handlers share the udo
 * field: OnFormDataUpdateBefore sets it, and OnFormDataUpdateAfter writes it back, so the after
 * handler needs the before handler to have run.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    using CylaLia.ProcessForce.API.Documents.SerialTemplate;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;
    using API.Core;
    using Bubble = CylaLia.Core.UI.Bubble;
    using Factory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than businessObjectInfo.CurrentForm, so it acts on
            // whichever form has focus when the event fires.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A fresh document with an empty key is created on each call, so no values carry
                // over from an earlier add.
                var udo = Factory.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoSerialTemplate) as ISerialTemplate;

                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returning false cancels the add and passes the document's
                // ErrorDescription as the message; true lets the add proceed.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                // Any exception during loading or validation also cancels the add, with the
                // exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so the form is never left frozen.
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // Assigns the shared udo field instead of a local, so OnFormDataUpdateAfter can
                // reuse this document.
                udo = Factory.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoSerialTemplate) as ISerialTemplate;

                (udo as UIUDOBean).LoadFromForm(form);

                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // No catch here: an exception from LoadToForm propagates to the caller, though the
                // finally still unfreezes the form.
                form.Freeze(true);

                (udo as UIUDOBean).LoadToForm(form);

                // Item throws when no "Load" user data source exists on the form. The catch then
                // creates it as a short number of size 5 and sets it to "1", so either path leaves
                // it at "1".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // Created before the try, so a failure in the factory call is not turned into a
            // cancelled event.
            var udo = Factory.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoSerialTemplate) as ISerialTemplate;

            try
            {
                form.Freeze(true);

                (udo as UIUDOBean).LoadFromForm(form);

                // Only a failed CanDelete cancels the delete; on success the bubble flag is left
                // unchanged.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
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

        [Log]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // Reads the loaded values from the form and writes them straight back through the
                // document, so the form is refreshed with whatever LoadToForm adds.
                var udo = Factory.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoSerialTemplate) as ISerialTemplate;

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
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

        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_SerialTemplate" reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }
    }
}
