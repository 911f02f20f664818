/*
 * Handles data events for forms of type "DORBEFEN_OperTRecAdj", each time building a fresh
 * operation time recording adjustment document through the factory and filling it from the form.
 * Adding is always cancelled. An update is first checked by the document and then, once done, run
 * through the document's after-update step, with the result written back to the form. A delete
 * goes ahead only if the document allows it, and a loaded record is read and written back to the
 * form. Each handler freezes the form while it works and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Form;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.ItemProduction;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler :ApplicationDataEvent
    {
        #region Constructor
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        {
            
        }
        #endregion

        #region Overriden Methods
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cancels every add with no message, so a new record can't be added from this form.
            SetBubbleEvent(false);
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // A failure in the factory, in loading or in the check cancels the update with the
            // exception message.
            try
            {
                form.Freeze(true);
                IOperationTimeRecordingAdjustment oOperationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                oOperationTimeRecording.LoadFromForm(form);
                // A false result cancels the update with the document's ErrorDescription; a true
                // one lets it go ahead.
                if (!oOperationTimeRecording.LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, oOperationTimeRecording.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Finds the form by its FormUID among the application's open forms instead of using
            // CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch here, so an exception still unfreezes the form and then leaves
            // this method.
            try
            {
                form.Freeze(true);
                var oOperationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (oOperationTimeRecording as UDOBean).LoadFromForm(form);
                (oOperationTimeRecording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // AfterUpdate is given ActionSuccess, and the document it changed is written back
                // so the form shows the saved state.
                oOperationTimeRecording.LoadToForm(form);

                // Item throws if the "Load" user data source doesn't exist yet. The catch then
                // adds it as a short number of size 5 and sets it, so it ends up as "1" either
                // way.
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
            // The document is built before the try, so an exception from the factory isn't turned
            // into a cancel message here.
            IOperationTimeRecordingAdjustment oOperationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);

            try
            {
                form.Freeze(true);

                oOperationTimeRecording.LoadFromForm(form);
                // When CanDelete returns true, the bubble event isn't set in this method, so the
                // delete goes on.
                if (!oOperationTimeRecording.CanDelete())
                    SetBubbleEvent(false, oOperationTimeRecording.ErrorDescription);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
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
                // Reads the record just loaded into the form and writes it back through
                // LoadToForm, with any exception cancelling the event.
                IOperationTimeRecordingAdjustment oOperationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                oOperationTimeRecording.LoadFromForm(form);
                oOperationTimeRecording.LoadToForm(form);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Finds the open form for the given object type and refreshes it at the DocEntry passed
        /// in.
        /// </summary>
        void RefreshBaseForm(string docentry, string ObjectType)
        {
            // "DORBEFEN_OperTRecAdj" maps to table "@DORBEFEN_OATR"; any other object type falls back to
            // "@DORBEFEN_OOTR" and the operation time recording type.
            CylaLia.ProcessForce.API.UI.FormOpener.FindFormAndRefresh(ObjectType, (ObjectType == "DORBEFEN_OperTRecAdj" ? "@DORBEFEN_OATR" : "@DORBEFEN_OOTR"), "DocEntry", docentry,
            ObjectType == "DORBEFEN_OperTRecAdj" ? ObjectTypes.OperationTimeRecordingAdjustment : ObjectTypes.OperationTimeRecording
             );

        }
        #endregion

        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_OperTRecAdj" are handled; the comparison
        /// is case-sensitive and ordinal.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }

}
