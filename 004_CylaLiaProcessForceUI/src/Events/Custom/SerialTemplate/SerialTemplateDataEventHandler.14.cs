/*
 * Validates and refreshes the serial template form around SAP Business One add, update, delete and
 * load data events. Each handler freezes the form, builds a serial template document from the
 * factory and copies the form's values into it. It then either asks the document to check the data
 * or writes the document's values back to the form. Results go to SetBubbleEvent as true, or as
 * false with an error text. The update pair shares one udo: OnFormDataUpdateBefore creates it and
 * OnFormDataUpdateAfter writes it back, so the before event must run first.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reads the application's active form, not businessObjectInfo.CurrentForm as the
                // update handlers do.
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                ISerialTemplate udo;
                try
                {
                    activeForm.Freeze(true);
                    // A fresh document is made for each event, then filled from the form on the
                    // next line, so LoadToFormBeforeAdd sees the values the user entered.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udot_SerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(activeForm);
                    // When the check fails, the document's ErrorDescription goes out with false;
                    // the return still runs the finally block, so the form is unfrozen.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    // Any exception in the steps above becomes a false result carrying its message
                    // and is not thrown on.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs on every path, including the early return, so the form does not stay
                    // frozen after the handler.
                    activeForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = businessObjectInfo.CurrentForm;
                try
                {
                    activeForm.Freeze(true);
                    // Assigns the shared udo, not a local, so the document filled here is the one
                    // OnFormDataUpdateAfter later loads back into the form.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udot_SerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(activeForm);
                    // Same flow as the add check, but through LoadToFormBeforeUpdate.
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = businessObjectInfo.CurrentForm;
                try
                {
                    activeForm.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(activeForm);
                    // Sets the Load user data source to "1". If that throws, as when the source is
                    // not yet on the form, the catch adds it as a short number of size 5 and sets
                    // it again.
                    try
                    {
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    // This handler has no inner catch, so an exception while loading unfreezes the
                    // form and then leaves the handler.
                    activeForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                // Created outside the inner try, so a failure here skips the inner catch and
                // leaves through the outer rethrow without unfreezing.
                ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udot_SerialTemplate) as ISerialTemplate;
                try
                {
                    activeForm.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(activeForm);
                    // Only a failed check is reported; on success SetBubbleEvent is not called.
                    if (!(udo.CanDelete()))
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
                    activeForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    // Copies the form into a new document and straight back, so the form shows the
                    // document's view of the record just loaded.
                    ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udot_SerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(activeForm);
                    (udo as UIUDOBean).LoadToForm(activeForm);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the DORBEFEN_SerialTemplate form type reach the handlers above.
                // The comparison is exact and case-sensitive.
                bool result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
                return result;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
