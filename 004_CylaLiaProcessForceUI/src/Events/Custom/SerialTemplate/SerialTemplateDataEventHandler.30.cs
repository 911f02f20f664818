/*
 * Checks and refreshes the serial-number template form around SAP Business One data events. For
 * add, update, delete and load, each handler freezes the form and builds a new ISerialTemplate
 * document through UdoFactoryClass. It copies the form's values into that document and then checks
 * them or writes them back. A false check or a caught exception cancels the pending action through
 * SetBubbleEvent, using the document's ErrorDescription or the exception message. The update pair
 * shares the udo field, so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having filled
 * it first.
 */
using PostSharp.Patterns.Diagnostics; using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{

    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() { }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // The factory result is cast to ISerialTemplate for ErrorDescription and to
                    // UIUDOBean for the methods that move data between form and document.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_CTenplateForSeiralNumbers) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // If LoadToFormBeforeAdd returns false, the add is blocked and the document's
                    // ErrorDescription is shown; if it returns true, the add goes ahead.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    // Any exception while reading or checking the form also blocks the add, this
                    // time with the exception message.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen after a failure.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Nothing is done after a successful add.
                return;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add, delete and load handlers, the update handlers take the form from
                // the event argument rather than from the active form.
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    
                    // The document goes into the shared udo field, not a local, so
                    // OnFormDataUpdateAfter can write this same document back to the form.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_CTenplateForSeiralNumbers) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);

                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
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
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(form);

                    try
                    {
                        // Item throws when no "Load" data source exists yet. The catch then
                        // creates it as a short number of size 5 and sets it to "1", so on later
                        // updates the first assignment succeeds.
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
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_CTenplateForSeiralNumbers) as ISerialTemplate;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);

                    // Only a refusal is signalled. When CanDelete passes, the bubble state is left
                    // unchanged.
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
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
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The freshly loaded record is read into a new document and at once written
                    // back to the form through LoadToForm.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_CTenplateForSeiralNumbers) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // An exception here sets the bubble to false with the exception message, even
                    // though the load has already taken place.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is exactly "DORBEFEN_SerialTemplate" reach the
            // handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");

        }
    }
}
