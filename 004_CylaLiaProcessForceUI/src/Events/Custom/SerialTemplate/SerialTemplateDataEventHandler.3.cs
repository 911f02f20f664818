/*
 * Checks and syncs serial template documents when SAP Business One raises data events on a form.
 * Before add, update or delete, a handler builds a serial template object from the form's fields,
 * lets it check or prepare the data, and cancels the event with the object's error text if that
 * fails. The update-before and update-after handlers share the class-level udo member, so
 * update-before must run first to fill it. Each handler that touches the form freezes it during
 * the work and unfreezes it in a finally block.
 */
using CylaLia.Core.Common;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler()
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the application's active form, whereas the update handlers use
            // businessObjectInfo.CurrentForm.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {

                form.Freeze(true);
                ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OSRT) as ISerialTemplate;

                (udo as UIUDOBean).LoadFromForm(form);

                // A false result cancels the add, and the object's ErrorDescription is shown as
                // the reason.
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
                // Any exception while loading or checking also cancels the add and shows the
                // exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs even after a failure, so the form is never left frozen.
                form.Freeze(false);
            }
        }

        [Log(AttributeExclude = false)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log(AttributeExclude = false)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Assigns the class member rather than a local, so OnFormDataUpdateAfter can write
                // this same object back to the form after the update.
                udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OSRT) as ISerialTemplate;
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
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log(AttributeExclude = false)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // There is no catch here, so an exception reaches the caller once the finally block
            // unfreezes the form. The object written back is the one kept by
            // OnFormDataUpdateBefore.
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the form has no user data source named "Load", and the
                    // catch below then handles that case.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // Creates the source as a short number of size 5, then sets it to "1" as in
                    // the try branch.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log(AttributeExclude = false)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // Created before the try, so a failure here is not turned into a cancelled event.
            ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OSRT) as ISerialTemplate;

            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);

                // Only a failed CanDelete check or an exception cancels the delete. Otherwise the
                // bubble state is left untouched.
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

        [Log(AttributeExclude = false)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // Reads the loaded record from the form and writes the object's values back to the
                // same form.
                ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OSRT) as ISerialTemplate;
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

        [Log(AttributeExclude = false)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Case-sensitive comparison: only forms of this exact type are routed to these
            // handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }
    }
}
