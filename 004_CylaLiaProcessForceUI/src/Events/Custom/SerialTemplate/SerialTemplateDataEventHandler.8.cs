/*
 * Checks and refreshes serial-template forms around SAP Business One data events. Before an add or
 * update, the form's data is read into a serial-template document object, which checks it and
 * writes it back; if that fails, the action is refused with the object's error text. Before a
 * delete, the object is asked whether deletion is allowed. After a load or update, the object's
 * data is written back to the form. The update handlers share the udo member, so the after-update
 * step depends on the before-update step having set it.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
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
        /// Runs before a record is added: the object is filled from the form, then
        /// LoadToFormBeforeAdd decides whether the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Works on the application's active form, not on businessObjectInfo.CurrentForm as
                // the update handlers do.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while the object reads and writes many fields; the
                    // finally block always unfreezes, even after an exception.
                    form.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                    udo.LoadFromForm(form);
                    // A false result passes the object's ErrorDescription to SetBubbleEvent with
                    // false, which stops the add; true lets it continue.
                    if (!udo.LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception during the check also stops the add, and the exception message
                    // is shown to the user.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The result goes to the shared udo member rather than a local, so that
                    // OnFormDataUpdateAfter can use the same object once the update finishes.
                    udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                    udo.LoadFromForm(form);
                    if (!udo.LoadToFormBeforeUpdate(form))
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
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the object kept by OnFormDataUpdateBefore back to the form, then sets the "Load"
        /// user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // This call depends on udo having been set by the before-update handler; no
                    // new object is created here.
                    udo.LoadToForm(form);
                    try
                    {
                        // Item throws if the data source does not exist on this form yet; the
                        // catch then adds it as a short number of size 5 and sets it.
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
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    // Only a refusal calls SetBubbleEvent; when deletion is allowed, the event is
                    // left as it is.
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
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                    // Reads the loaded record from the form and writes it straight back through a
                    // new object, so the form shows what the object produces from that data.
                    udo.LoadFromForm(form);
                    udo.LoadToForm(form);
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
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Equals here is case-sensitive, so a form type that differs only in letter case is not
        /// handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler reacts only to events from forms of the "DORBEFEN_SerialTemplate"
                // type.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }
    }
}
