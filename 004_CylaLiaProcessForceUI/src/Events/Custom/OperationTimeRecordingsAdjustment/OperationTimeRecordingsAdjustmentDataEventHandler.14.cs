/*
 * Handles SAP Business One data events for the operation time recording adjustment form. It blocks
 * adds, checks updates and deletes, and refreshes the form after updates and loads. Each handler
 * builds a fresh document object through the factory, fills it from the form, and calls the
 * document's own logic. Each handler freezes the form while working and unfreezes it in a finally
 * block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// The event key is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler() { }
        #region OnFormDataAddBefore

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Adding is always cancelled here, without an error message.
            base.SetBubbleEvent(false);
        }

        #endregion OnFormDataAddBefore

        #region OnFormDataAddAfter

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        #endregion OnFormDataAddAfter

        #region OnFormDataUpdateBefore

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The direct cast throws if the factory returns another type; the catch below
                // turns that into a cancelled update carrying the exception message.
                IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = (IOperationTimeRecordingAdjustment)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OTRA);
                (operationTimeRecordingAdjustment as API.Core.UIUDOBean).LoadFromForm(form);

                // A false result cancels the update and shows the document's ErrorDescription;
                // only a true result lets the save proceed.
                if (!(operationTimeRecordingAdjustment as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    base.SetBubbleEvent(false, operationTimeRecordingAdjustment.ErrorDescription);
                else
                    base.SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form usable even when loading or validation
                // throws.
                form.Freeze(false);
            }
        }

        #endregion OnFormDataUpdateBefore

        #region OnFormDataUpdateAfter

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Application application = base.GetApplication();
            // The form is found by FormUID through the application, not through CurrentForm as in
            // the other handlers.
            Form form = application.Forms.Item(businessObjectInfo.FormUID);

            // There is no catch block, so an exception here reaches the caller after the form is
            // unfrozen.
            try
            {
                form.Freeze(true);
                var operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OTRA) as IOperationTimeRecordingAdjustment;
                (operationTimeRecordingAdjustment as API.Core.UDOBean).LoadFromForm(form);
                (operationTimeRecordingAdjustment as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (operationTimeRecordingAdjustment as API.Core.UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" data source does not exist yet, so the catch creates
                // it and then sets the value.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // The source is created as a short number of length 5; later calls find it and
                    // take the first branch.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion OnFormDataUpdateAfter

        #region OnFormDataDeleteBefore

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OTRA);
            try
            {
                form.Freeze(true);
                (operationTimeRecordingAdjustment as API.Core.UIUDOBean).LoadFromForm(form);

                // When deletion is allowed, the bubble event is left unchanged and the delete goes
                // ahead.
                if (!operationTimeRecordingAdjustment.CanDelete())
                    base.SetBubbleEvent(false, operationTimeRecordingAdjustment.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                // Any exception after the document is created cancels the delete and shows its
                // message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion OnFormDataDeleteBefore

        #region OnFormDataLoadAfter

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Reading the document from the form and writing it back lets the document adjust
                // the form after each record load.
                IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OTRA);

                (operationTimeRecordingAdjustment as API.Core.UIUDOBean).LoadFromForm(form);
                (operationTimeRecordingAdjustment as API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                // Cancels after a load failure and reports the exception message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion OnFormDataLoadAfter

        #region HandleEvent

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_OperTRecAdj" reach this handler; all other
            // forms are ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }

        #endregion HandleEvent
    }
}
