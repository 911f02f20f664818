/*
 * Handles the data events of the additional batch details form. Add, update and delete are allowed
 * or cancelled by loading the form into a newly created document and letting that document check
 * the data. Each handler freezes the form while it works and unfreezes it in a finally block, and
 * any exception it catches becomes a veto carrying the exception's message. The two update
 * handlers share the udo member: the before-update handler creates and fills it, and the
 * after-update handler reuses it, so the after handler depends on the before handler having run
 * first. After a load or an update, related batch data is pulled into the form by item code and
 * distribution number.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using AdditionalBatchDetailsDocument = CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ADDITIONAL_BATCH_DETAILS) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false when the document refuses the add, and the
                // document's ErrorDescription then carries the reason shown with the veto.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }

                SetBubbleEvent(true);
                return;
            }
            catch (System.Exception err)
            {
                SetBubbleEvent(false, err.Message);
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns and caught exceptions, so the
                // form is unfrozen whichever way the handler ends.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This is assigned to the shared member rather than a local because
                // OnFormDataUpdateAfter reads the same instance once the update has gone through.
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ADDITIONAL_BATCH_DETAILS) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(form, true);

                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }

                SetBubbleEvent(true);
                return;
            }
            catch (System.Exception err)
            {
                SetBubbleEvent(false, err.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Here the form is looked up by its UID through the application, not taken from
            // CurrentForm.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            string itmCode = null;
            string distNumber = null;

            // There is no catch here, so an exception from AfterUpdate or LoadToForm propagates
            // once the form is unfrozen, and the returns reload below is skipped.
            try
            {
                form.Freeze(true);
                (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);

                itmCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;
                try
                {
                    // Sets the Load user data source to 1. If this throws, for example because the
                    // source does not exist yet, the source is added as a short number of size 5
                    // and then set.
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
            // Runs after the form is unfrozen, using the item code and distribution number
            // captured from the updated document.
            AdditionalBatchDetailsDocument.LoadReturnsData(form, itmCode, distNumber);

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ADDITIONAL_BATCH_DETAILS) as IAdditionalBatchDetails;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);

                // Only a false CanDelete cancels the delete. Otherwise the handler returns without
                // calling SetBubbleEvent.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
                return;
            }
            catch (System.Exception err)
            {
                SetBubbleEvent(false, err.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits handling to forms whose type string equals the one given to EnableEvent.
            // string.Equals compares ordinally, so case must match exactly.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ADDITIONAL_BATCH_DETAILS) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // The quality control report is filled through the form's data tables, while the
                // complaints, returns and inventory loaders take the whole form. All four use the
                // same item code and distribution number.
                DataTables dataTable = form.DataSources.DataTables;
                AdditionalBatchDetailsDocument.LoadQualityControlReport(dataTable, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetailsDocument.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetailsDocument.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetailsDocument.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
                return;
            }
            catch (System.Exception err)
            {
                SetBubbleEvent(false, err.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
