/*
 * Runs SAP Business One form data events for forms whose FormTypeEx is "DORBEFEN_OperTimeRec"
 * against an operation time recording document. The update, delete and load handlers each build a
 * fresh document through UdoFactoryClass, copy the form's data into it, and then let the document
 * validate the data or refill the form. Setting the bubble event to false cancels the client's
 * action, with a message where one is given. The form is frozen while it is read and written and
 * unfrozen in a finally block. No state is kept between calls.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add from this form type is cancelled, without a message.
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created before the try, so a failure in the factory is not turned
            // into a cancel message here.
            IOperationTimeRecording doc = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording);
            try
            {
                form.Freeze(true);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // A false result cancels the update with the document's ErrorDescription. A true
                // result lets the update go ahead.
                if (!(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    base.SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                    base.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception while loading or checking also cancels the update, showing the
                // exception's message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // An exception from unfreezing is swallowed, so the handler does not throw after
                // the bubble decision is set.
                try
                {
                    form.Freeze(false);
                }
                catch (Exception)
                {
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is fetched by FormUID from the application instead of through CurrentForm.
            var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // This handler has no catch, so exceptions here leave the handler. The finally
                // still unfreezes, but an unfreeze failure is not swallowed.
                form.Freeze(true);
                IOperationTimeRecording doc = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording);
                (doc as CylaLia.ProcessForce.API.Core.UDOBean).LoadFromForm(form);
                (doc as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Sets the user data source "Load" to "1". If "Load" does not exist yet, Item
                    // throws, so the catch creates it as a short number of size 5 and sets it
                    // again.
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
            IOperationTimeRecording doc = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording);
            try
            {
                form.Freeze(true);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, the bubble event is left untouched.
                if (!doc.CanDelete())
                {
                    base.SetBubbleEvent(false, doc.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                try
                {
                    form.Freeze(false);
                }
                catch (Exception)
                {
                }
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The form is read into the document and written straight back, so the document
                // can refill the form after a record is loaded.
                IOperationTimeRecording doc = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                try
                {
                    form.Freeze(false);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The match is an exact, case-sensitive comparison with the same form type named in the
        /// EnableEvent attribute, so the two strings must change together.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OperTimeRec are handled by this class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
