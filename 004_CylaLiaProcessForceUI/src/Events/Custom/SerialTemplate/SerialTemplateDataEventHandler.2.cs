/*
 * Checks and reloads serial template forms around the data events of the SAP Business One UI. Each
 * handler gets a serial template bean from the factory and fills it from the form. It then either
 * checks the bean or writes it back to the form. Failures are reported through SetBubbleEvent,
 * using the bean's error description or the exception message. The update pair shares state:
 * OnFormDataUpdateBefore stores its bean in the class-level udo, and OnFormDataUpdateAfter writes
 * that same bean back, so the after handler relies on the before handler having run first.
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
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The add, delete and load handlers take the application's active form, while the
                // update handlers use the form carried in businessObjectInfo.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing holds off redrawing while the bean reads and rewrites form fields;
                    // the finally block unfreezes the form even when loading throws.
                    form.Freeze(true);
                    ISerialTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctCylaLiaProcessForceSerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when the bean rejects the data; its
                    // ErrorDescription is then passed along with the false bubble flag, and any
                    // exception is reported the same way with its message.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, (udo as IUDOBean).ErrorDescription);
                    }
                    else
                        SetBubbleEvent(true);

                }
                catch (Exception E)
                { SetBubbleEvent(false, E.Message); }
                finally { form.Freeze(false); }

            }
            catch (Exception Exc) { throw; }
        }

        /// <summary>
        /// The after-add handler does no work.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception Exc) { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {

                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Assigns the class-level udo rather than declaring a local, so
                    // OnFormDataUpdateAfter can write this same bean back once the update
                    // completes.
                    udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctCylaLiaProcessForceSerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, (udo as IUDOBean).ErrorDescription);
                    }
                    else
                        SetBubbleEvent(true);

                }
                catch (Exception E)
                { SetBubbleEvent(false, E.Message); }
                finally { form.Freeze(false); }
            }
            catch (Exception Exc) { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Sets the Load user data source to "1". If looking it up or setting it
                        // throws, a Load source is added as a short number of size 5 and then set
                        // to "1".
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch (Exception Exc)
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }

                }
                finally { form.Freeze(false); }


            }
            catch (Exception Exc) { throw; }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctCylaLiaProcessForceSerialTemplate) as ISerialTemplate;
                try
                {
                    currentForm.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(currentForm);

                    // Only a failed CanDelete changes the bubble flag; when deletion is allowed
                    // the handler leaves the flag untouched.
                    if (!((IUDOBean)udo).CanDelete())
                    {
                        SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                    }
                }
                catch (Exception E)
                { SetBubbleEvent(false, E.Message); }
                finally { currentForm.Freeze(false); }
            }
            catch (Exception Exc) { throw; }


        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // After a record loads, a fresh bean is filled from the form and written
                    // straight back, so the bean's LoadToForm logic runs for every loaded record.
                    ISerialTemplate udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctCylaLiaProcessForceSerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                }
                catch (Exception E)
                { SetBubbleEvent(false, E.Message); }
                finally { form.Freeze(false); }

            }
            catch (Exception Exc) { throw; }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only data events from forms of type DORBEFEN_SerialTemplate reach the handlers in
                // this class.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            }
            catch (Exception Exc) { throw; }
        }

    }
}
