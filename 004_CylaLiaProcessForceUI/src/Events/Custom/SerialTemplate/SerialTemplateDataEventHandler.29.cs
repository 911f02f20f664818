/*
 * Checks and refreshes the DORBEFEN_SerialTemplate form around its data events. Each handler
 * builds a SerialTemplate document through UdoFactoryClass, fills it from the form with
 * LoadFromForm, and then validates it or writes it back. Before-add, before-update and
 * before-delete pass the document's verdict to SetBubbleEvent, so a false result or any caught
 * exception carries its message back and stops the action. The udo assigned in
 * OnFormDataUpdateBefore is shared with OnFormDataUpdateAfter, which writes it back to the form,
 * so the two must run in that order. Every handler freezes the form while it works and unfreezes
 * it in a finally block.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the form from the application's active form rather than from
            // businessObjectInfo, unlike the update handlers.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                API.Documents.SerialTemplate.ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.SerialTemplate) as API.Documents.SerialTemplate.ISerialTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd decides whether the add goes ahead; on false, the document's
                // ErrorDescription becomes the message sent with the refusal.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                // Runs on success and on failure, so an exception never leaves the form frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Assigns the shared field rather than a local, so OnFormDataUpdateAfter can write
                // this same instance back after the update.
                udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.SerialTemplate) as API.Documents.SerialTemplate.ISerialTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the form has no Load data source, so the catch creates it
                    // as a short number of width 5 and then sets it to 1.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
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
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // Created outside the try, so a failure in the factory is not turned into a refused
            // delete.
            API.Documents.SerialTemplate.ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.SerialTemplate) as API.Documents.SerialTemplate.ISerialTemplate;
            try
            {
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // Only a false CanDelete sets the bubble flag; when deletion is allowed, nothing
                // is set here.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Reads the freshly loaded values into a new document and writes them straight
                // back, so the form shows what LoadToForm produces from the loaded data.
                API.Documents.SerialTemplate.ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.SerialTemplate) as API.Documents.SerialTemplate.ISerialTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from the DORBEFEN_SerialTemplate form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool retVal;
            // string.Equals here is ordinal and case-sensitive, so the form type must match
            // exactly.
            retVal = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            return retVal;
        }
    }
}
