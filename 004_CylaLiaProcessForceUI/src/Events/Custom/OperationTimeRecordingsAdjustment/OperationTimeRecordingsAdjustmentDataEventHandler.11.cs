/*
 * Handles add, update, delete and load data events for one form type by building an
 * operation-time-recording adjustment document from a factory, filling it from the form, and
 * writing results back to the form. Every handler except the add handlers freezes the form first
 * and unfreezes it in a finally block, so an error never leaves it frozen. Rejections and
 * exception messages go to SetBubbleEvent. HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [SuppressMessage("ReSharper", "ConvertToUsingDeclaration")]
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passes false to SetBubbleEvent on every add, with no check and no message.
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
                // A fresh document is built per event and holds no state between events; it is
                // filled from the form's current values.
                IOperationTimeRecordingAdjustment udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result passes the document's ErrorDescription to SetBubbleEvent; any
                // thrown exception passes its message instead.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application, not taken from CurrentForm
            // as in the other handlers.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // This handler has no catch, so an exception from the document calls reaches the
                // caller once the finally block has unfrozen the form.
                IOperationTimeRecordingAdjustment udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (udo as UDOBean).LoadFromForm(form);
                (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);
                // Item throws when "Load" does not exist yet, so the catch adds it as a short
                // number of size 5 and then sets it to "1".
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // Unlike the other handlers, the factory call is outside the try, so an exception it
            // throws is not passed to SetBubbleEvent.
            IOperationTimeRecordingAdjustment udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, the document's ErrorDescription is passed with
                // false to SetBubbleEvent.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, error.Message);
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
                // Loads the document from the form and writes it straight back, so the document's
                // LoadToForm logic runs on each load.
                IOperationTimeRecordingAdjustment udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
            }
            catch (Exception error)
            {
                SetBubbleEvent(false, error.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive match against the same form type string that the EnableEvent
            // attribute names.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
