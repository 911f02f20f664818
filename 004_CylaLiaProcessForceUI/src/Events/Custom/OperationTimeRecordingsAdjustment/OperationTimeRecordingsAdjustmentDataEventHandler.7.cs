/*
 * Handles the add, update, delete and load data events for forms of type "DORBEFEN_OperTRecAdj".
 * Each handler creates a new adjustment document through UdoFactoryClass and fills it from the
 * form. The document then validates the change or writes values back to the form. When validation
 * fails or an exception is caught, the event is cancelled through SetBubbleEvent with a message.
 * The form is frozen during the work and unfrozen in a finally block, so redraw resumes even after
 * an error.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public OperationTimeRecordingsAdjustmentDataEventHandler() : base()
        {
        }

        #endregion Constructors

        #region Methods

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Adding a record through this form is cancelled unconditionally, with no message
            // passed.
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is built from scratch on every event, so it carries no state
                // between events; LoadFromForm must run before it can validate.
                IOperationTimeRecordingAdjustment manager =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                ((manager as UIUDOBean)).LoadFromForm(form);
                // LoadToFormBeforeUpdate both prepares the form and decides the outcome: false
                // cancels the update with the document's ErrorDescription, and true explicitly
                // lets it continue.
                if (!(manager as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, manager.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception exc)
            {
                // Any exception from the factory, loading or validation cancels the update and
                // shows the exception text.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch here, so an exception escapes to the caller after the form is
            // unfrozen.
            try
            {
                form.Freeze(true);
                var manager =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as
                        IOperationTimeRecordingAdjustment;
                ((manager as UDOBean)).LoadFromForm(form);
                (manager as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (manager as UIUDOBean).LoadToForm(form);
                // This sets the "Load" user data source to "1". On the first update the source may
                // not exist yet, in which case Item throws. The catch then adds it as a short
                // number of length 5 and sets it.
                try
                {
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created before the try, so a factory failure here is not caught and
            // does not cancel the delete.
            IOperationTimeRecordingAdjustment manager =
                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            try
            {
                form.Freeze(true);
                (manager as UIUDOBean).LoadFromForm(form);
                // The bubble flag is only changed when deletion is refused; when CanDelete is true
                // the delete proceeds untouched.
                if (!manager.CanDelete())
                    SetBubbleEvent(false, manager.ErrorDescription);
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The document reads the record just loaded into the form and writes its own
                // values back to the form.
                IOperationTimeRecordingAdjustment manager =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (manager as UIUDOBean).LoadFromForm(form);
                (manager as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_OperTRecAdj" are handled, matching the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }

        #endregion Methods
    }
}
