/*
 * Handles data events of the operation time recording form by building a document object from
 * UdoFactoryClass for each event, filling it from the form, and letting it check, post-process or
 * rewrite the form. Each handler except the add handlers freezes the form during the work and
 * unfreezes it in a finally block, so the form is not left frozen when a step throws.
 * Before-events refuse through SetBubbleEvent with the object's ErrorDescription or an exception
 * message, which stops the pending add, update or delete. After an update the form also gets a
 * "Load" user data source set to "1". HandleEvent limits the handling to forms whose FormTypeEx is
 * exactly "DORBEFEN_OperTimeRec".
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Licensing;
using CylaLia.Core.Encrypting;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Production;
using CylaLia.ProcessForce.API.Utility;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.UI.Forms.Documents.Production;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_OperTimeRec" form type; HandleEvent repeats the same
    /// check so only that form's data events are processed.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cancels every add from this form with no condition, so records of this type are not
            // created through the form's add action.
            base.SetBubbleEvent(false);
            return;

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var zmienna = businessObjectInfo.CurrentForm;
            try
            {
                zmienna.Freeze(true);
                // A new object is created for each event, so nothing carries over between events;
                // LoadFromForm copies the form's current values in before LoadToFormBeforeUpdate
                // checks them.
                var SAPUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptOperationTimeRecording) as IOperationTimeRecording;
                (SAPUDO as ProcessForce.API.Core.UIUDOBean).LoadFromForm(zmienna);
                var fromForm = ((SAPUDO as ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(zmienna));
                // A false result cancels the update and shows the object's ErrorDescription; true
                // lets the update go ahead.
                if (!fromForm)
                {
                    base.SetBubbleEvent(false, SAPUDO.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (Exception Ex)
            {
                // Any exception also cancels the update, with its message as the reason.
                base.SetBubbleEvent(false, Ex.Message);
                return;
            }
            finally
            {
                zmienna.Freeze(false);
            }

            return;

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID here, while the other handlers use CurrentForm.
            var zmienna = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                zmienna.Freeze(true);
                var SAPUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptOperationTimeRecording) as IOperationTimeRecording;
                (SAPUDO as UDOBean).LoadFromForm(zmienna);
                (SAPUDO as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (SAPUDO as UIUDOBean).LoadToForm(zmienna);

                try
                {
                    // If Item throws, as when the "Load" source is not on the form yet, the catch
                    // adds it as a short number of size 5 and then sets it; there is no outer
                    // catch, so other errors propagate after the form is unfrozen.
                    zmienna.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    zmienna.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    zmienna.DataSources.UserDataSources.Item("Load").Value = "1";

                }
            }

            finally
            {
                zmienna.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = businessObjectInfo.CurrentForm;
            var SAPUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptOperationTimeRecording) as IOperationTimeRecording;
            try
            {
                activeForm.Freeze(true);
                (SAPUDO as ProcessForce.API.Core.UIUDOBean).LoadFromForm(activeForm);
                // Only a false CanDelete or an exception cancels the delete; otherwise
                // SetBubbleEvent is not called here.
                if (!SAPUDO.CanDelete())
                {
                    base.SetBubbleEvent(false, SAPUDO.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
            return;

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var zmienna = businessObjectInfo.CurrentForm;
            try
            {
                zmienna.Freeze(true);
                // Reads the loaded form into the object and writes it back, so the form shows the
                // object's version of the record; a failure sets the bubble flag false with the
                // message.
                var SAPUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptOperationTimeRecording) as IOperationTimeRecording;
                (SAPUDO as UIUDOBean).LoadFromForm(zmienna);
                (SAPUDO as UIUDOBean).LoadToForm(zmienna);

            }
            catch (Exception Ex)
            {
                base.SetBubbleEvent(false, Ex.Message);
                return;
            }
            finally
            {

                zmienna.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals on strings is ordinal and case-sensitive, so a form type that differs only in
            // letter case is not handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
