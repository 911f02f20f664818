/*
 * Checks and refreshes Serial Template form data around the add, update, delete and load events
 * for forms of type DORBEFEN_SerialTemplate. Each handler freezes the form, builds a Serial
 * Template document from the factory and copies the form's values into it. On the before-events it
 * then sets the bubble flag from the document's checks. The document built in
 * OnFormDataUpdateBefore is kept in the class-level udo, and OnFormDataUpdateAfter writes that
 * same object back to the form, so the two must run in that order.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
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
        public SerialTemplateDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form, unlike the update handlers, which use
            // businessObjectInfo.CurrentForm.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraws while the form is read and written; the finally block
                // unfreezes it even when a step throws.
                form.Freeze(true);

                ISerialTemplate udo;
                udo = (UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate);
                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the document rejects the data; the bubble
                // flag is then false with the document's error text, stopping the add.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, with its message as the error text.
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

                // No local is declared here, so the document goes into the class-level udo, which
                // OnFormDataUpdateAfter reads after the save.
                udo = (UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate);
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
        /// <summary>
        /// Has no catch block, so an exception from LoadToForm reaches the caller once the form is
        /// unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                (udo as UIUDOBean).LoadToForm(form);
                // Item throws if the form has no "Load" user data source yet. The catch then adds
                // it as a short number of length 5 and sets it, so the value ends up "1" either
                // way.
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
                form.Freeze(false);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            ISerialTemplate udo = (UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate);
            try
            {
                form.Freeze(true);

                (udo as UIUDOBean).LoadFromForm(form);
                // The bubble flag is set only when deletion is refused; an allowed delete leaves
                // it unchanged.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);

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
                ISerialTemplate udo;
                udo = (UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate);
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



        /// <summary>
        /// Handles an event only when the form type matches the type named in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate"));
        }
        
    }
}
