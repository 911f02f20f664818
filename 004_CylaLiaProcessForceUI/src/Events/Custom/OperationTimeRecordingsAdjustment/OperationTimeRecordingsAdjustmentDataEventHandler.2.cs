/*
 * Reacts to the SAP Business One data events of forms whose type is "DORBEFEN_OperTRecAdj" (add,
 * update, delete and load) by working through a document object built by UdoFactoryClass. Each
 * handler builds a fresh document, fills it from the form with LoadFromForm, then either validates
 * it before the action or writes it back with LoadToForm after it. Handlers report outcomes
 * through SetBubbleEvent, passing false and an error text on failure. The form is frozen while a
 * handler runs and unfrozen in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add attempt gets SetBubbleEvent(false), with no condition checked.
            SetBubbleEvent(false);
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
                IOperationTimeRecordingAdjustment transfer = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment_Documents);
                (transfer as UIUDOBean).LoadFromForm(oForm);
                // A false result passes the document's ErrorDescription with false; only a true
                // result sets true.
                if (!(transfer as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    this.SetBubbleEvent(false, (transfer as IUDOBean).ErrorDescription);
                else
                    this.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception from the factory or the loads becomes false with the exception
                // message, so it does not leave the handler.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on success and on exception alike, so the form is never left frozen.
                oForm.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID in the application's Forms collection, not through
            // CurrentForm as the other handlers do.
            Form oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // This try has no catch, so an exception from the document calls leaves the handler
            // after the form is unfrozen.
            try
            {
                oForm.Freeze(true);
                // AfterUpdate receives ActionSuccess, so it runs whether or not the update
                // succeeded.
                IOperationTimeRecordingAdjustment transfer = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment_Documents) as IOperationTimeRecordingAdjustment;
                (transfer as UDOBean).LoadFromForm(oForm);
                (transfer as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (transfer as UIUDOBean).LoadToForm(oForm);

                // Item throws when no "Load" user data source exists. The catch then adds one as a
                // short number of size 5 and sets it. On later updates it is only set to "1".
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
            Form oForm = businessObjectInfo.CurrentForm;

            // Created outside the try, so a factory exception here is not caught or reported
            // through SetBubbleEvent.
            IOperationTimeRecordingAdjustment transfer = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment_Documents);
            try
            {
                oForm.Freeze(true);
                (transfer as UIUDOBean).LoadFromForm(oForm);
                // Only a failed CanDelete sets the bubble value; a passing check leaves it
                // unchanged.
                if (!(transfer as IUDOBean).CanDelete())
                    this.SetBubbleEvent(false, (transfer as IUDOBean).ErrorDescription);

            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // The document is read from the form and written straight back, so every load
                // refreshes the form through LoadToForm.
                IOperationTimeRecordingAdjustment transfer = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment_Documents);
                (transfer as UIUDOBean).LoadFromForm(oForm);
                (transfer as UIUDOBean).LoadToForm(oForm);
            }
            catch (Exception loadException)
            {
                base.SetBubbleEvent(false, loadException.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// string.Equals here is ordinal and case-sensitive, so only an exact match is handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Only forms of type "DORBEFEN_OperTRecAdj" are handled by this class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
