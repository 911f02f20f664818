/*
 * Validates and round-trips Serial Template form data around add, update, delete and load events
 * for forms of type DORBEFEN_SerialTemplate. Each handler freezes the form, creates a fresh
 * serial-template document through the factory and copies the form into it with LoadFromForm. It
 * then either asks the document to validate or writes it back with LoadToForm, and unfreezes the
 * form in a finally block. Before-handlers cancel the event through SetBubbleEvent(false, message)
 * when validation fails or throws. Update spans two calls: OnFormDataUpdateBefore stores the
 * document in the class member udo and OnFormDataUpdateAfter reuses it, so the before-handler must
 * run first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ProductionOrderType;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Takes the form from the application's active form rather than from businessObjectInfo.
        /// The local udo here shadows the class member, so nothing is kept for later events.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oForm.Freeze(true);

                CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otUDO_OF_SerialTemplate)
                    as CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(oForm);
                // A false result from LoadToFormBeforeAdd cancels the add and shows the document's
                // ErrorDescription. Only a true result lets the add proceed.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, using the exception text. The finally block
                // still unfreezes the form after this return.
                SetBubbleEvent(false, ex.Message);
                return;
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
            Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                // Assigns the class member rather than a local, so this same document instance is
                // what OnFormDataUpdateAfter writes back to the form.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otUDO_OF_SerialTemplate)
                    as CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(oForm);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            // There is no catch here, so an exception propagates to the caller once the finally
            // block has unfrozen the form.
            try
            {
                oForm.Freeze(true);

                (udo as UIUDOBean).LoadToForm(oForm);
                // Writes "1" to the Load user data source. Item throws when that source does not
                // exist yet, so the catch creates it as a short number of size 5 and sets the
                // value again.
                try
                {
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate udo = null;
            oForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so a failure here is not turned into a
            // cancelled event and the form is never frozen.
            udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otUDO_OF_SerialTemplate)
                as CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate;
            try
            {
                oForm.Freeze(true);

                (udo as UIUDOBean).LoadFromForm(oForm);

                // A false result from CanDelete cancels the delete with the document's
                // ErrorDescription. When it returns true, no bubble result is set by this handler.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                oForm.Freeze(true);

                // Copies the freshly loaded record into the document and immediately writes the
                // document back, so whatever LoadToForm sets from that state is shown on the form.
                CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otUDO_OF_SerialTemplate)
                    as CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(oForm);
                (udo as UIUDOBean).LoadToForm(oForm);
            }
            catch (Exception ex)
            {
                // Failures are reported through SetBubbleEvent(false, ...) here too, even though
                // this runs after the load.
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_SerialTemplate are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        { return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate"); }
    }
}
