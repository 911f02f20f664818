/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_OperTRecAdj". It blocks
 * adds, checks updates and deletes through an operation time recording adjustment document, and
 * refreshes the form after updates and loads. Each handler builds a new document from the UDO
 * factory, reads the form's current values into it, and then asks it to validate or to write
 * values back to the form. The form is frozen around that work and unfrozen in finally, so
 * redrawing resumes even when a step throws. Outcomes go through SetBubbleEvent, where false with
 * a message cancels the action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    
    /// <summary>
    /// HandleEvent compares FormTypeEx with this same string, so renaming the form type means
    /// changing both places.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        #region Form Data functions
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passing false on every add cancels it, so this form never adds records through this
            // handler.
            SetBubbleEvent(false);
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
                // A new document is built for each event, so no document state carries over
                // between handler calls.
                IOperationTimeRecordingAdjustment data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (data as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // If LoadToFormBeforeUpdate returns false, the update is cancelled and the
                // document's ErrorDescription is shown; otherwise bubbling continues.
                if (!(data as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, data.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one looks the form up by FormUID through the
            // application instead of using CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IOperationTimeRecordingAdjustment data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (data as CylaLia.ProcessForce.API.Core.UDOBean).LoadFromForm(form);
                (data as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (data as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" user data source does not exist yet. The catch then
                // adds it as a short number of size 5 and sets it, so the value ends up as "1"
                // either way.
                try
                {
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
                // This handler has no catch, so an exception reaches the caller after the form is
                // unfrozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a failure here is not turned into a
            // cancelled delete.
            IOperationTimeRecordingAdjustment data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);

            try
            {
                form.Freeze(true);
                (data as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // Only a failing CanDelete cancels the delete; otherwise bubbling is left as it
                // was.
                if (!data.CanDelete())
                {
                    SetBubbleEvent(false, data.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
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
                IOperationTimeRecordingAdjustment data = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (data as UIUDOBean).LoadFromForm(form);
                (data as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an ordinal, case-sensitive comparison, so only an exact match of
            // the form type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }



    }
}
