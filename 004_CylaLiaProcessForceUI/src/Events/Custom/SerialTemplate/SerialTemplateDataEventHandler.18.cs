/*
 * Handles data events on the serial template form. Before an add, update or delete, it builds a
 * serial template document from the form's fields and lets that document decide whether the action
 * may go ahead, passing its error text to SetBubbleEvent when it may not. The update path keeps
 * its document in the class-level udo member, so OnFormDataUpdateAfter writes back the object that
 * OnFormDataUpdateBefore prepared and relies on that call running first. After a load, a new
 * document is read from the form and written straight back. Every handler that touches the form
 * freezes it while working and unfreezes it in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Actions.XML;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Takes the application's active form rather than businessObjectInfo.CurrentForm and fills
        /// a new document from it. LoadToFormBeforeAdd then checks and prepares the form: a false
        /// result sends false with the document's ErrorDescription, and a true result sends true.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form redrawing while its fields are read and written, and
                    // the finally block unfreezes it even when loading or validation throws.
                    form.Freeze(true);
                    ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otSerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);

                    if ((udo as UIUDOBean).LoadToFormBeforeAdd(form) == false)
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // An exception during loading or validation becomes a false bubble result
                    // carrying its message instead of propagating.
                    SetBubbleEvent(false, ex.Message);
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

        /// <summary>
        /// Nothing runs after an add, and the try only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Assigns the class-level udo, not a local, so the same object is still there
                    // for OnFormDataUpdateAfter.
                    udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otSerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if ((udo as UIUDOBean).LoadToFormBeforeUpdate(form) == false)
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes back the document stored by OnFormDataUpdateBefore. If udo is null, the cast
        /// yields null and the call throws. With no inner catch, that exception propagates once the
        /// form is unfrozen.
        /// </summary>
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
                        // Flags the form by setting the "Load" user data source to "1". Item
                        // throws when that source does not exist yet.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // On the first update of this form, creates "Load" as a short-number
                        // source of size 5 and then sets it, so later updates take the first
                        // branch.
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try. A failure here skips both the
                // catch and the finally and is rethrown by the outer catch, before the form is
                // ever frozen.
                ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otSerialTemplate) as ISerialTemplate;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    // Only a failing CanDelete changes the bubble result. When deletion is
                    // allowed, SetBubbleEvent is not called here.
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Reads the freshly loaded values into a new document and writes them back
                    // through LoadToForm, so the form shows what that method derives from them.
                    ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otSerialTemplate) as ISerialTemplate;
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type DORBEFEN_SerialTemplate are passed to this handler. The
                // comparison is ordinal and case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
