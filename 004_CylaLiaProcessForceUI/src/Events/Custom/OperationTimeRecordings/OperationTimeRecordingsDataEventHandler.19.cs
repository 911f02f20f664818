/*
 * Runs the operation-time-recording document's logic when this form's data events fire. Each
 * handler gets a new document from the factory and loads it from the form's current contents.
 * Depending on the event, it then validates, runs the after-update step, or writes the document
 * back to the form. HandleEvent limits handling to forms whose extended type equals the same
 * string given to the EnableEvent attribute. The handlers that touch the form freeze it during the
 * work and unfreeze it in a finally block. A veto clears the bubble flag, which in the SAP
 * Business One UI API stops the pending action.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Adding through this form is refused unconditionally, whatever the form contains.
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                
                frm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                
                // A false result from the pre-update check blocks the update and passes the
                // document's ErrorDescription as the message.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(frm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else 
                {
                    SetBubbleEvent(true);
                }

            }
            catch (Exception e)
            {
                // Any exception from the factory, the load or the check also blocks the update,
                // with the exception text as the message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            // The form is looked up by its UID through the application instead of CurrentForm.
            // There is no catch here, so an exception still propagates after the form is unfrozen.
            var frm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                
                frm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;

                (udo as UDOBean).LoadFromForm(frm);

                (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (udo as UIUDOBean).LoadToForm(frm);
                
                // Sets the "Load" user data source to 1. Item throws when that source does not
                // exist yet, so the catch creates it as a short number of size 5 and then assigns
                // the value.
                try
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = 1.ToString();
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = 1.ToString();
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            // Created before the try, so a factory failure is not turned into a veto and happens
            // before the form is frozen.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
            try
            {
                frm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(frm);
                // The delete is blocked only when CanDelete fails; on success the bubble flag is
                // left untouched.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;

            try
            {
                frm.Freeze(true);
                // Loading from the form and writing straight back lets the document refresh the
                // form after every record load.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (udo as UIUDOBean).LoadFromForm(frm);
                (udo as UIUDOBean).LoadToForm(frm);
                
            }
            catch (Exception e)
            {
                base.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive, so other form types are ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
