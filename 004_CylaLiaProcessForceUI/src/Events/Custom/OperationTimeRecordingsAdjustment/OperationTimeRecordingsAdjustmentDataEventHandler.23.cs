/*
 * Handles form data events for the operation time recording adjustment document and accepts an
 * event only when the form type equals that document's record code. Each handler builds a fresh
 * document through the factory, fills it from the form, and then either checks it or writes its
 * state back. The form stays frozen meanwhile and is unfrozen in a finally block. Adds are
 * refused, while updates and deletes are cancelled with the document's error text when its checks
 * fail.
 */
using System;

using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.UI;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [Log]
    [EnableEvent(Defines.OperationTimeRecordingAdjustment.UDO.UDOManagedObject.RecordCode)]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add attempt clears the bubble flag without a message.
            base.SetBubbleEvent(false);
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
                // The document is created with an empty key, so its data comes only from the form
                // it is loaded from next.
                IOperationTimeRecordingAdjustment ootr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                ((UIUDOBean)ootr).LoadFromForm(form);
                // If writing back before the update fails, the update is cancelled with the
                // document's ErrorDescription; otherwise bubbling is set true explicitly.
                if (!((UIUDOBean)ootr).LoadToFormBeforeUpdate(form))
                    base.SetBubbleEvent(false, ootr.ErrorDescription);
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading or checking cancels the update and reports the
                // exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application rather than taken from
            // CurrentForm.
            SAPbouiCOM.Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // AfterUpdate gets ActionSuccess, so it runs whether or not the save succeeded;
                // with no catch here, exceptions leave the method after the form is unfrozen.
                IOperationTimeRecordingAdjustment ootr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                ((UDOBean)ootr).LoadFromForm(form);
                ((UDOBean)ootr).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)ootr).LoadToForm(form);
                try
                {
                    // Setting "Load" to "1" throws if the user data source does not exist yet, so
                    // the catch adds it as a short number of size 5 and then sets it.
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The document is created before the try, so a factory failure is not caught here and
            // happens before the form is frozen.
            IOperationTimeRecordingAdjustment ootr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)ootr).LoadFromForm(form);
                // Only a failed CanDelete cancels the delete; on success the bubble flag is left
                // as it was.
                if (!ootr.CanDelete())
                {
                    SetBubbleEvent(false, ootr.ErrorDescription);
                }
            }
            catch (Exception ex)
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is loaded from the form and written straight back, so whatever it
                // derives while loading ends up in the form.
                IOperationTimeRecordingAdjustment opr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);

                ((UIUDOBean)opr).LoadFromForm(form);
                ((UIUDOBean)opr).LoadToForm(form);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The docentry value is matched against the DocEntry column of the chosen table.
        /// </summary>
        private void RefreshBaseForm(string docentry,string ObjectType)
        {

            // The RecordCode of this handler refreshes the @DORBEFEN_OATR table. Any other object
            // type falls back to @DORBEFEN_OOTR, and the output time recording adjustment type is
            // used with it.
            FormOpener.FindFormAndRefresh(ObjectType,  ObjectType == Defines.OperationTimeRecordingAdjustment.UDO.UDOManagedObject.RecordCode ? "@DORBEFEN_OATR" : "@DORBEFEN_OOTR", "DocEntry", docentry, ObjectType == Defines.OperationTimeRecordingAdjustment.UDO.UDOManagedObject.RecordCode ? ObjectTypes.OperationTimeRecordingAdjustment : ObjectTypes.OutputTimeRecordingAdjustment);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is an exact, case-sensitive string comparison, so any other form type is
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals(Defines.OperationTimeRecordingAdjustment.UDO.UDOManagedObject.RecordCode);
        }

      
    }
}
