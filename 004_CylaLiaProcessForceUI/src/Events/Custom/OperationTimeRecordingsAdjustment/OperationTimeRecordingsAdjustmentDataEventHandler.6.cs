/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_OperTRecAdj" by routing
 * them through an operation time recording adjustment document object. Each handler makes a new
 * document through UdoFactoryClass and fills it from the form with LoadFromForm. It then either
 * checks the document (before update, before delete) or writes its values back into the form
 * (after update, after load). The form is frozen during this work and unfrozen in a finally block.
 * Results go to SetBubbleEvent, which cancels the action with an error message when a check or a
 * load fails.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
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
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A false bubble on before-add cancels every add made through this form.
            base.SetBubbleEvent(false);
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
                IOperationTimeRecordingAdjustment OTRAdj = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.otOperationTimeRecordingAdjustment);
                (OTRAdj as API.Core.UIUDOBean).LoadFromForm(oForm);

                // A false result cancels the update and shows the document's ErrorDescription. An
                // explicit true lets it continue.
                if (!(OTRAdj as API.Core.UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    base.SetBubbleEvent(false, OTRAdj.ErrorDescription);
                else base.SetBubbleEvent(true);
            }
            catch (System.Exception e)
            {
                base.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading throws.
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            // This handler looks the form up by FormUID through the application instead of reading
            // CurrentForm.
            oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch here, so exceptions still propagate, but only after the form is
            // unfrozen.
            try
            {
                oForm.Freeze(true);
                IOperationTimeRecordingAdjustment OTRAdj = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.otOperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (OTRAdj as API.Core.UDOBean).LoadFromForm(oForm);
                (OTRAdj as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (OTRAdj as API.Core.UIUDOBean).LoadToForm(oForm);
                // Item throws if the "Load" user data source is missing. The catch then creates it
                // as a short number of size 5 and sets the value.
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
            oForm = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a factory exception is not caught here,
            // and it happens before the form is frozen.
            IOperationTimeRecordingAdjustment OTRAdj = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.otOperationTimeRecordingAdjustment);
            try
            {
                oForm.Freeze(true);
                (OTRAdj as API.Core.UIUDOBean).LoadFromForm(oForm);

                // The event is cancelled only when CanDelete fails. Otherwise the bubble state is
                // left unchanged.
                if (!OTRAdj.CanDelete())
                    base.SetBubbleEvent(false, OTRAdj.ErrorDescription);
            }
            catch (System.Exception e)
            {
                base.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IOperationTimeRecordingAdjustment OTRAdj = UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.otOperationTimeRecordingAdjustment);
                (OTRAdj as API.Core.UIUDOBean).LoadFromForm(oForm);
                (OTRAdj as API.Core.UIUDOBean).LoadToForm(oForm);
            }
            catch (System.Exception e)
            {
                base.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are handled only when FormTypeEx exactly matches the id given in the
            // EnableEvent attribute, using a case-sensitive comparison.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
