/*
 * Validates and refreshes Serial Template documents as they pass through the SAP Business One form
 * data events of the form type DORBEFEN_SerialTemplate. Each handler freezes the form, builds a
 * Serial Template object from the factory, fills it from the form, and either writes it back or
 * checks it. A failed check or an exception cancels the operation through SetBubbleEvent with an
 * error text. The update pair shares the class-level udo: the Before handler builds it and the
 * After handler reuses it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [ExtreemeLog()]
    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() { }
        /// <summary>
        /// Fills a new object from the active form, and lets the add go ahead only if
        /// LoadToFormBeforeAdd returns true; otherwise the object's ErrorDescription becomes the
        /// cancel message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            ISerialTemplate udo;
            try
            {
                form.Freeze(true);
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_SerialTemplate) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                // Any exception from the factory or the load also blocks the add, using the
                // exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally lets the form redraw again even when an exception
                // cancelled the event.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This assigns the class-level udo rather than a local, so OnFormDataUpdateAfter
                // can write back the same object after the update succeeds.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_SerialTemplate) as ISerialTemplate;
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

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set udo for this update. Unlike the other
        /// handlers, this one has no catch, so exceptions leave this method once the form is
        /// unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Marks the form with a "Load" flag of "1". If that user data source does not
                    // exist yet, Item throws.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // In that case the flag is created as a short number of size 5 and then set.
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
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_SerialTemplate) as ISerialTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // A delete is cancelled only when CanDelete is false; this handler never calls
                // SetBubbleEvent(true) itself.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Reading the form into a fresh object and loading it straight back refreshes the
                // displayed data after a record loads.
                ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_SerialTemplate) as ISerialTemplate;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this exact FormTypeEx reach the handlers above; the
            // comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }
    }
}
