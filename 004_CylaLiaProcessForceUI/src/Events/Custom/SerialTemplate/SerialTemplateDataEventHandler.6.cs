/*
 * Validates and refreshes serial template records on forms of type DORBEFEN_SerialTemplate as the
 * SAP Business One client raises add, update, delete and load data events. Each handler freezes
 * the form, builds a serial template document through UdoFactoryClass and fills it from the form.
 * It then either vetoes the event through SetBubbleEvent with the document's error text or writes
 * the document back to the form. Updates are split in two: OnFormDataUpdateBefore keeps the
 * validated document in the udo member, and OnFormDataUpdateAfter reuses that same instance, so
 * the before handler must run first. Exceptions in most handlers cancel the event with the
 * exception message.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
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

        /// <summary>
        /// Runs before a new record is saved; the add goes ahead only when LoadToFormBeforeAdd
        /// returns true, otherwise the document's ErrorDescription is shown and the add is
        /// cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form rather than businessObjectInfo.CurrentForm,
            // which the update handlers use.
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form repainting while fields are read and written; the
                // finally block unfreezes it even when an exception is thrown.
                oForm.Freeze(true);
                ISerialTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;

                (udo as UIUDOBean).LoadFromForm(oForm);
                //Validation
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                else
                    base.SetBubbleEvent(true);
            }
            catch (Exception Ex)
            {
                // Any failure in creating, loading or validating the document cancels the add
                // rather than letting the record be saved.
                base.SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // Assigned to the udo member instead of a local variable so that
                // OnFormDataUpdateAfter can reuse this same instance once the save is done.
                udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;

                (udo as UIUDOBean).LoadFromForm(oForm);
                //Validation
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                else
                    base.SetBubbleEvent(true);
            }
            catch (Exception Ex)
            {
                base.SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back to the form; there is no catch,
        /// so an exception propagates after the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                (udo as UIUDOBean).LoadToForm(oForm);
                try
                {
                    // Sets the "Load" user data source to "1"; when Item throws, the catch adds
                    // the source as a short number of length 5 and then sets it.
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// The delete is cancelled only when CanDelete returns false or an exception is thrown;
        /// otherwise the bubble flag is left as it was.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            // Created outside the try, so an exception from the factory call is not turned into a
            // cancelled delete.
            ISerialTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
            try
            {
                oForm.Freeze(true);

                (udo as UIUDOBean).LoadFromForm(oForm);
                //Validation
                if (!udo.CanDelete())
                    base.SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception Ex)
            {
                base.SetBubbleEvent(false, Ex.Message);
            }
            finally
            {

                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record is loaded, its data is passed through a new document, read from the form
        /// and then written back to it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oForm.Freeze(true);
                ISerialTemplate udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;

                (udo as UIUDOBean).LoadFromForm(oForm);
                (udo as UIUDOBean).LoadToForm(oForm);
            }
            catch (Exception Ex)
            {
                base.SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_SerialTemplate are handled; this matches the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }

    }
}
