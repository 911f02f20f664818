/*
 * Handles SAP Business One data events for the form type DORBEFEN_OperTRecAdj: it cancels every
 * add and sends update, delete and load through a document object from UdoFactoryClass. Each
 * handler builds a new document, copies the form's fields into it with LoadFromForm, and then
 * either checks it before the event or writes its values back with LoadToForm. Handlers freeze the
 * form while they work and unfreeze it in finally. A failed check or a caught exception cancels
 * the event through SetBubbleEvent(false, message).
 */
using Microsoft.CSharp.RuntimeBinder;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using PostSharp.Patterns.Diagnostics;
using UdoFactoryClass = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    [Log]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cancels every add from this form, so a new record can never be saved through it.
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Updates user-defined object with previously entered data.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // No document is kept between events, so each handler rebuilds its state from what
                // the form holds.
                IOperationTimeRecordingAdjustment doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);

                (doc as UIUDOBean).LoadFromForm(form);

                // A false result vetoes the update and passes the document's ErrorDescription with
                // the cancellation; true lets the update go ahead.
                if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    base.SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    base.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the factory, loading or checking also cancels the update,
                // with the exception text as the message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when an exception is
                // thrown.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Loads entered data into UDO.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID instead of CurrentForm, and this handler has no
            // catch, so exceptions here leave the method.
            SAPbouiCOM.Form Form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                Form.Freeze(true);
                // The document is loaded from the form and told through ActionSuccess whether the
                // update succeeded, and then its values are written back to the form.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;

                (doc as UDOBean).LoadFromForm(Form);
                (doc as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (doc as UIUDOBean).LoadToForm(Form);

                // Item throws when the "Load" user data source does not exist yet, so the catch
                // adds it as a short number of size 5 and then sets it to "1".
                try
                {
                    Form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    Form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    Form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IOperationTimeRecordingAdjustment doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            try
            {
                form.Freeze(true);
                (doc as UIUDOBean).LoadFromForm(form);

                // When CanDelete returns true the bubble event is left unchanged, so the delete
                // proceeds.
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // After a record is loaded, the document reads the form and writes its own values
                // back onto it.
                IOperationTimeRecordingAdjustment doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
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

        /// <summary>
        /// Only forms of type DORBEFEN_OperTRecAdj are routed to this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
    }
}
