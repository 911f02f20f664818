/*
 * Handles data events for forms of type "DORBEFEN_AdtBtch". Before add, update and delete, it
 * builds an additional batch details document from the form and lets that document check or adjust
 * the form, cancelling the event with the document's error text when the check fails. The update
 * path spans two events: OnFormDataUpdateBefore stores its document in the shared udo field, and
 * OnFormDataUpdateAfter reuses it, so the before event must run first. After a load or an update,
 * related tables for the item and batch number are refreshed. Each handler freezes the form while
 * it works and unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using System;
using BatchDetails = CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {

        public AdditionalBatchDetailsDataEventHanlder() : base() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAdditionalBatchDetails document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (document as UIUDOBean).LoadFromForm(form);

                // A false result from LoadToFormBeforeAdd cancels the add with the document's
                // ErrorDescription, and a true result lets it proceed.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, (document as IUDOBean).ErrorDescription);
                else SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, using the exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Kept in udo so that OnFormDataUpdateAfter calls AfterUpdate and LoadToForm on
                // this same instance.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(form, true);

                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, (udo as IUDOBean).ErrorDescription);
                else SetBubbleEvent(true);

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
            // The form is looked up through the application by FormUID here, while the other
            // handlers use CurrentForm.
            SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            string itemCode = null;
            string distNumber = null;
            try
            {
                form.Freeze(true);

                (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);
                // The keys are captured inside the try because the form must be unfrozen before
                // LoadReturnsData runs. This handler has no catch, so an exception here skips that
                // call and propagates.
                itemCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;
                try
                {
                    // Item throws when "Load" does not exist yet. Any such exception leads to
                    // creating it as a short number of size 5 and then setting it to "1".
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
            // Only the returns data is refreshed after an update. After a load, four sets are
            // refreshed.
            BatchDetails.LoadReturnsData(form, itemCode, distNumber);
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a failure here is not turned into a
            // cancelled event.
            IAdditionalBatchDetails document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
            try
            {
                form.Freeze(true);

                (document as UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete cancels the delete. On success, no bubble value is set
                // here.
                if (!(document as IUDOBean).CanDelete())
                    SetBubbleEvent(false, (document as IUDOBean).ErrorDescription);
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
                IAdditionalBatchDetails document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToFormAfterLoad(form);

                // The quality control report takes the form's DataTables, while the other three
                // loaders take the whole form.
                BatchDetails.LoadQualityControlReport(form.DataSources.DataTables, document.U_ItemCode, document.U_DistNumber);
                BatchDetails.LoadComplaintsData(form, document.U_ItemCode, document.U_DistNumber);
                BatchDetails.LoadReturnsData(form, document.U_ItemCode, document.U_DistNumber);
                BatchDetails.LoadInventoryData(form, document.U_ItemCode, document.U_DistNumber);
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
        /// Limits handling to forms whose FormTypeEx matches the same string given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
    }
}
