/*
 * Handles data events of the operation time recording form. Each handler gets a new operation time
 * recording object from the factory, fills it from the form, and lets it check or process the
 * data, writing it back where needed. Before-events decide whether the platform goes on by setting
 * the bubble flag, giving the object's error description or an exception message when they refuse.
 * Every handler that freezes the form unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.Core.UI.Attributes;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// This is the same form type string that HandleEvent compares against, so the two values must
    /// stay identical.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {

        public OperationTimeRecordingsDataEventHandler() : base() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Cancels every add by clearing the bubble flag with no message, so records can't be
            // added through this form.
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs after an add, since the before-handler cancels each one.
            return;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var uiObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (uiObject as UIUDOBean).LoadFromForm(form);

                // On false the update is cancelled with the object's error description, and the
                // method returns before bubbling is turned back on.
                if (!(uiObject as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    base.SetBubbleEvent(false, uiObject.ErrorDescription);
                    return;
                }

                base.SetBubbleEvent(true);
            }
            catch (Exception ex)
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
            // Gets the form by its UID through the application, not through CurrentForm.
            var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
                form.Freeze(true);
                // A new object is filled from the form and told through AfterUpdate whether the
                // save succeeded. It is then written back to the form.
                var uiObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (uiObject as UDOBean).LoadFromForm(form);
                (uiObject as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (uiObject as UIUDOBean).LoadToForm(form);
                try
                {
                    // Sets the Load user data source to 1. If Item throws because the source
                    // doesn't exist yet, the catch adds it as a short number of size 5 and then
                    // sets it.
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
            var uiObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;

            try
            {
                form.Freeze(true);
                (uiObject as UIUDOBean).LoadFromForm(form);

                // The delete goes ahead unless CanDelete returns false, in which case it is
                // cancelled with the object's error description.
                if (!uiObject.CanDelete())
                {
                    base.SetBubbleEvent(false, uiObject.ErrorDescription);
                }
            }
            catch (Exception ex)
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Reads the loaded record into a new object and writes it straight back, so the
                // object rewrites the form from what was loaded.
                var uiObject = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (uiObject as UIUDOBean).LoadFromForm(form);
                (uiObject as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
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
            // Only forms of type DORBEFEN_OperTimeRec are handled; the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }

    }
}
