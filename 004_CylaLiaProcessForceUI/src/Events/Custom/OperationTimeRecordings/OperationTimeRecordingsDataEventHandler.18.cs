/*
 * Handles data events for one form type by building a fresh operation time recording document from
 * the factory in each handler and filling it from the form. Update-before and delete-before let
 * the document decide whether the event may continue and pass its error text along when it
 * refuses, while add-before is always refused. Update-after and load-after push the document's
 * state back onto the form. Every handler that touches the form freezes it first and unfreezes it
 * in a finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// HandleEvent limits these handlers to forms whose FormTypeEx matches the type string,
    /// compared case-sensitively.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passes false unconditionally and with no message, so every add on this form stops
            // here whatever the data.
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

                // The factory gets an empty key, so the document starts blank and takes all its
                // values from the form.
                var oBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
                (oBean as UIUDOBean).LoadFromForm(form);
                // A false result cancels the update and hands the document's ErrorDescription to
                // SetBubbleEvent.
                if (!(oBean as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, oBean.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, the form is looked up through the application by FormUID
            // rather than taken from CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
                // There is no catch here, so any exception leaves this method once the finally
                // block has unfrozen the form.
                form.Freeze(true);

                var oBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
                (oBean as UDOBean).LoadFromForm(form);
                (oBean as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (oBean as UIUDOBean).LoadToForm(form);
                
                // Item throws when no "Load" source exists, so the catch creates it as a short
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
            var oBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;

            try
            {
                form.Freeze(true);

                (oBean as UIUDOBean).LoadFromForm(form);

                // A false result cancels the delete and passes the document's ErrorDescription
                // along.
                if (!oBean.CanDelete())
                {
                    SetBubbleEvent(false, oBean.ErrorDescription);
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
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // Reads the loaded record into the document and writes it straight back, so the
                // document can fill the form from that record.
                var oBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
                (oBean as UIUDOBean).LoadFromForm(form);
                (oBean as UIUDOBean).LoadToForm(form);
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
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
