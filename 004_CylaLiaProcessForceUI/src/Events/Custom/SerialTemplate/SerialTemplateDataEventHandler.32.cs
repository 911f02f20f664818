/*
 * Validates and synchronizes serial template documents on the form's data events. Before an add,
 * update or delete, it builds a serial template object through the factory and fills it from the
 * form. The object then approves or vetoes the action through SetBubbleEvent, which passes the
 * object's error text or the exception message when it refuses. After a load or an update, the
 * object's state is written back into the form. The update pair shares the udo field:
 * OnFormDataUpdateBefore assigns it and OnFormDataUpdateAfter reuses that same instance, so the
 * before event must run first.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using System;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        [Log()]
        public SerialTemplateDataEventHandler() { }

        [Log()]
        public override void OnFormDataAddBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing suppresses redraws while the object reads and writes many form fields,
                // and the finally block unfreezes the form even when an exception occurs.
                form.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false to refuse the add, and the event is then
                // cancelled with the object's error text. Otherwise the add continues.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and shows the exception message instead of
                // the object's error text.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log()]
        public override void OnFormDataAddAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        [Log()]
        public override void OnFormDataUpdateBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // This is assigned to the class-level udo rather than a local, so that
                // OnFormDataUpdateAfter can write this same instance back to the form.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, (udo as IUDOBean).ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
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

        [Log()]
        public override void OnFormDataUpdateAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // There is no catch here, so an exception from LoadToForm leaves the method right
                // after the form is unfrozen.
                form.Freeze(true);

                (udo as UIUDOBean).LoadToForm(form);

                try
                {
                    // This sets the Load flag to "1". When the user data source does not exist
                    // yet, Item throws and the catch creates it as a short number of size 5 before
                    // setting the value, so the first update creates it and later updates reuse
                    // it.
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

        [Log()]
        public override void OnFormDataDeleteBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);

                // Only a refusal touches the bubble flag. When CanDelete returns true, the event
                // is left to proceed unchanged.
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

        [Log()]
        public override void OnFormDataLoadAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A fresh object is filled from the just-loaded form and written back to that same
                // form in one step.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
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

        [Log()]
        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_SerialTemplate" reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }
    }
}
