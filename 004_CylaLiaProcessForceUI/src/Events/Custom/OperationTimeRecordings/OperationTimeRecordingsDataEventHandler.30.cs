/*
 * Handles the data events of forms whose type is "DORBEFEN_OperTimeRec" by passing each update,
 * delete and load through a new document object from UdoFactoryClass. Each call builds its own
 * document, fills it from the form with LoadFromForm, then validates it, runs post-update work or
 * writes values back to the form, so no state is kept between events. The before-handlers cancel
 * the event with SetBubbleEvent(false) and a message when validation fails or an exception is
 * caught. The update, delete and load handlers freeze the form while they work and unfreeze it in
 * finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler() : base()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add is cancelled here, with no check, so this event never lets a record be
            // added.
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is released in finally, so the form is unfrozen even when loading or
                // validation throws.
                form.Freeze(true);
                var monthlyOverturnDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (monthlyOverturnDocument as UIUDOBean).LoadFromForm(form);

                // When LoadToFormBeforeUpdate returns false, the document's ErrorDescription is
                // shown as the reason the update is cancelled.
                if (!(monthlyOverturnDocument as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    base.SetBubbleEvent(false, ((IUDOBean)monthlyOverturnDocument).ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is found by FormUID through the application here, not through CurrentForm
            // as in the other handlers.
            Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // This try has no catch, so an exception from the document goes out of this handler,
            // though the form is still unfrozen.
            try
            {
                form.Freeze(true);
                var monthlyOverturnDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (monthlyOverturnDocument as UDOBean).LoadFromForm(form);

                (monthlyOverturnDocument as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (monthlyOverturnDocument as UIUDOBean).LoadToForm(form);
                // Item throws when the form has no "Load" user data source yet. The catch then
                // adds it as a short number of size 5 and sets it to "1".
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
            Form form = businessObjectInfo.CurrentForm;
            // The document is created before the try, so an exception from the factory is not
            // caught by this handler.
            var monthlyOverturnDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                (monthlyOverturnDocument as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called here, so the delete
                // goes ahead with the base class's bubble setting.
                if (!((IUDOBean)monthlyOverturnDocument).CanDelete())
                {
                    base.SetBubbleEvent(false, ((IUDOBean)monthlyOverturnDocument).ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // The document is filled from the freshly loaded form and then written back to the
                // same form.
                var monthlyOverturnDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (monthlyOverturnDocument as UIUDOBean).LoadFromForm(form);
                (monthlyOverturnDocument as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when FormTypeEx exactly matches the string in EnableEvent, using
            // an ordinal, case-sensitive comparison.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
