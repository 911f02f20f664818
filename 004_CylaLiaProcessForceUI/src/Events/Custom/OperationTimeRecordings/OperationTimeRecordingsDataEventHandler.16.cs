/*
 * Handles data events for the operation time recording form. Each handler creates a new operation
 * time recording document from the factory, fills it from the open form, and then either validates
 * it or writes its state back to the form. Every handler except the add ones freezes the form and
 * unfreezes it in a finally block, so the form is unfrozen even when loading or validation throws.
 * Validation failures and caught exceptions are reported by passing false and a message to
 * SetBubbleEvent.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// HandleEvent compares against this same form type string.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // False is passed on every call with no condition and no message, so every add-before
            // event on this form is answered with false.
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
                // The document gets its values only from the form, through LoadFromForm on the
                // next line.
                var operTimeRec = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_UDO_OperTimeRec) as IOperationTimeRecording;
                (operTimeRec as UIUDOBean).LoadFromForm(form);
                // A false result vetoes the update with the document's ErrorDescription. Otherwise
                // the event is explicitly let through with true.
                if (!(operTimeRec as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, ((IUDOBean)operTimeRec).ErrorDescription);
                else
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application, not taken from
            // CurrentForm. There is no catch, so an exception leaves this handler once the finally
            // has unfrozen the form.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);

                var operTimeRec = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_UDO_OperTimeRec) as IOperationTimeRecording;
                (operTimeRec as UDOBean).LoadFromForm(form);
                (operTimeRec as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (operTimeRec as UIUDOBean).LoadToForm(form);
                // If setting the Load user data source throws, the catch adds it as a short number
                // of size 5 and then sets it to "1".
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
            // The document is created before the try, so this call runs outside the freeze and the
            // catch.
            var operTimeRec = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_UDO_OperTimeRec) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                (operTimeRec as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, this handler does not call SetBubbleEvent.
                if (!((IUDOBean)operTimeRec).CanDelete())
                    SetBubbleEvent(false, ((IUDOBean)operTimeRec).ErrorDescription);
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document reads the loaded record from the form, and LoadToForm then writes
                // it straight back.
                var operTimeRec = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_UDO_OperTimeRec) as IOperationTimeRecording;
                (operTimeRec as UIUDOBean).LoadFromForm(form);
                (operTimeRec as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is case-sensitive, so only forms whose FormTypeEx matches this string
            // exactly are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
