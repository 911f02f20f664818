/*
 * Handles the data events of the form whose type is "DORBEFEN_OperTRecAdj". Each handler freezes
 * the form and builds a fresh adjustment document through the factory. It fills that document from
 * the form, then lets it validate the data or write its state back. Adds from this form are always
 * refused. An update or delete is cancelled with SetBubbleEvent(false, ...), carrying the
 * document's error text or an exception message. Freeze(false) sits in finally blocks, so the form
 * is unfrozen even when a step throws.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Cancels every add unconditionally, so this form cannot create new records.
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
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IOperationTimeRecordingAdjustment oProduct = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecordAdjustment);

                (oProduct as API.Core.UIUDOBean).LoadFromForm(oForm);
                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // document's ErrorDescription; a true result lets the update go ahead.
                if (!(oProduct as API.Core.UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    SetBubbleEvent(false, oProduct.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception while loading or validating cancels the update instead of letting
                // it pass.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Looks the form up by FormUID in the application's forms collection, whereas the
            // other handlers use CurrentForm.
            var oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                oForm.Freeze(true);
                // Whether the save succeeded is passed to AfterUpdate before the document is
                // written back to the form.
                IOperationTimeRecordingAdjustment oProduct = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecordAdjustment) as IOperationTimeRecordingAdjustment;
                (oProduct as API.Core.UDOBean).LoadFromForm(oForm);
                (oProduct as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (oProduct as API.Core.UIUDOBean).LoadToForm(oForm);

                // Sets the "Load" user data source to "1". If Item throws, for example because the
                // source does not exist yet, the catch creates it as a short number of size 5 and
                // then sets it.
                try
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            IOperationTimeRecordingAdjustment oProduct = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecordAdjustment);
            try
            {
                oForm.Freeze(true);
                (oProduct as API.Core.UIUDOBean).LoadFromForm(oForm);

                // Only a failed CanDelete cancels the delete; otherwise the bubble state is left
                // as it was.
                if (!oProduct.CanDelete())
                    SetBubbleEvent(false, oProduct.ErrorDescription);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded data into a document and writes it straight back, so the form shows the
        /// document's view of the record after each load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IOperationTimeRecordingAdjustment oProduct = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecordAdjustment);
                (oProduct as API.Core.UIUDOBean).LoadFromForm(oForm);
                (oProduct as API.Core.UIUDOBean).LoadToForm(oForm);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Routes events to this handler only for forms of the type named in the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
