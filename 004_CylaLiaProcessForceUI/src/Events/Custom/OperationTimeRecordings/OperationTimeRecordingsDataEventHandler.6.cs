/*
 * Handles data events for forms of one type: each handler freezes the form, creates an operation
 * time recording document from the factory, and copies the form's data into it. The document then
 * either approves or vetoes the action, or writes its values back to the form. Adds are always
 * vetoed. Updates are checked before they run and completed afterwards, deletes are checked with
 * CanDelete, and loads refresh the form. Every Freeze(true) is paired with Freeze(false) in a
 * finally block, so the form is unfrozen even when an exception is thrown.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;
using CylaLia.Core;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    [GlobalLogDiagnostics(Category = ProcessForceAssemblyInfo.LogCategory + nameof(OperationTimeRecordingsDataEventHandler), DefaultVerbosity = LogLevel.Debug)]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Turns off bubbling unconditionally, so every add on a form this handler accepts is
        /// cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.SetBubbleEvent(false);
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);

                // The document starts empty, with an empty first argument to the factory; it holds
                // only what LoadFromForm copies in next.
                var obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeTaking) 
                    as IOperationTimeRecording;

                (obj as UIUDOBean).LoadFromForm(currentForm);

                // A false result vetoes the update with the document's ErrorDescription, and the
                // early return skips SetBubbleEvent(true).
                if (!(obj as UIUDOBean).LoadToFormBeforeUpdate(currentForm))
                {
                    base.SetBubbleEvent(false, (obj as IUDOBean).ErrorDescription);
                    return;
                }
                base.SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                // Any exception also vetoes the update, with the exception message as the error
                // text.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one looks the form up by FormUID through the
            // application instead of using CurrentForm.
            var currentForm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
                currentForm.Freeze(true);

                // The order matters: the document is filled from the form, told through
                // AfterUpdate whether the update succeeded, then written back to the form.
                var obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeTaking) 
                    as IOperationTimeRecording;

                (obj as UDOBean).LoadFromForm(currentForm);
                (obj as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (obj as UIUDOBean).LoadToForm(currentForm);
                // Any exception from setting "Load" to 1, such as the source not existing yet,
                // sends control to the catch, which adds it as a short number of size 5 and sets
                // it.
                try
                {
                    currentForm.DataSources.UserDataSources.Item("Load").Value = 1.ToString();
                }
                catch
                {
                    currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = 1.ToString();

                }
            }
            finally
            {
                // There is no catch block here, so exceptions reach the caller after the form is
                // unfrozen.
                currentForm.Freeze(false);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            // The document is created outside the try, so a factory failure is not turned into a
            // veto.
            var obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeTaking) 
                as IOperationTimeRecording;

            try
            {
                currentForm.Freeze(true);

                (obj as UIUDOBean).LoadFromForm(currentForm);

                // Bubbling is changed only by a failed CanDelete or an exception; a passing check
                // leaves it as it was.
                if (!(obj as IUDOBean).CanDelete())
                {
                    base.SetBubbleEvent(false,(obj as IUDOBean).ErrorDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;

            try
            {
                currentForm.Freeze(true);

                var obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeTaking) 
                    as IOperationTimeRecording;
                (obj as UIUDOBean).LoadFromForm(currentForm);
                (obj as UIUDOBean).LoadToForm(currentForm);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is exact and case-sensitive, and uses the same form type id as the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
