/*
 * Handles the data events of one form type by passing the form's contents through a serial
 * template object. Before add and before update, the object is filled from the form and checked,
 * and the event is cancelled with the object's error text if the check fails. Before update, the
 * object is kept in the class's udo field, and after update that same object is written back to
 * the form, so the after-update handler depends on the before-update handler running first. Before
 * delete, the object decides whether the deletion may go ahead, and after load, it is filled from
 * the form and written back.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using CylaLia.ProcessForce.Database;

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
        /// Builds a new object from the active form and blocks the add when LoadToFormBeforeAdd
        /// returns false, passing ErrorDescription as the message. Any exception also blocks the
        /// add, with the exception's message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form from redrawing while its fields are read and
                    // written. The finally block unfreezes it even when a step throws.
                    currentForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ST) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(currentForm);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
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
                    currentForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing after an add; the try only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    // Stored in the udo field rather than a local so that OnFormDataUpdateAfter
                    // can reuse this same object.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ST) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(currentForm);
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(currentForm))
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
                    currentForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(currentForm);
                    try
                    {
                        // Sets the form's Load user data source to 1. Item throws when that source
                        // does not exist yet, so the catch creates it as a short number of size 5
                        // and then sets it.
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only a false CanDelete or an exception sets the bubble flag to false. When deletion is
        /// allowed, SetBubbleEvent is not called here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                // Created outside the inner try, so an exception from the factory is rethrown by
                // the outer catch instead of becoming a cancelled event.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ST) as ISerialTemplate;
                try
                {
                    currentForm.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(currentForm);
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a load, reads the form into a new object and writes it straight back, letting
        /// LoadToForm refresh the form from the loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    currentForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ST) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(currentForm);
                    (udo as UIUDOBean).LoadToForm(currentForm);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the event's form type equals the same string given in
        /// EnableEvent, so this handler claims only events from that form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
