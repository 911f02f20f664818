/*
 * Handles data events for forms of type DORBEFEN_SerialTemplate. It checks serial template
 * documents before they are added, updated or deleted, and rewrites the form after a load or an
 * update. Each handler freezes the form, builds a serial template object through the UDO factory
 * and fills it from the form. It then either asks that object to validate or writes it back to the
 * form, and unfreezes the form in a finally block. SetBubbleEvent reports each outcome, and false
 * with a message cancels the operation. The two update handlers share the udo field, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter on the same instance.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form from redrawing while it is read and rewritten. The
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SERIAL_TEMPLATE) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false when the document fails its pre-add checks.
                // Its ErrorDescription then becomes the message that cancels the add.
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
                // Any exception also cancels the add and shows the exception message instead.
                SetBubbleEvent(false, ex.Message);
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // This assigns the udo field, not a local, so the object loaded from the form here
                // is the one OnFormDataUpdateAfter writes back.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SERIAL_TEMPLATE) as ISerialTemplate;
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Sets the "Load" user data source to "1". If Item throws because the source
                    // does not exist yet, the catch adds it as a short number of size 5 and then
                    // sets it.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SERIAL_TEMPLATE) as ISerialTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);

                // Only a failed CanDelete or an exception cancels the delete. When CanDelete
                // succeeds, no SetBubbleEvent call is made here.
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
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Reads the loaded record into a fresh document object and writes it straight back
                // to the same form with LoadToForm.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SERIAL_TEMPLATE) as ISerialTemplate;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_SerialTemplate" are handled by this class.
            bool result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            // string.Equals here is ordinal and case-sensitive, so a form type that differs only
            // in letter case is not handled.
            return result;
        }
    }
}
