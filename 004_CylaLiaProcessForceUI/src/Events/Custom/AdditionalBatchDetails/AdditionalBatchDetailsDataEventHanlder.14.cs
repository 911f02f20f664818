/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_AdtBtch", each time working
 * through an AdditionalBatchDetails object obtained from UdoFactoryClass and filled from the form.
 * The before-add, before-update and before-delete handlers validate that object and cancel the
 * event through SetBubbleEvent(false, message) when validation fails or an exception is thrown.
 * OnFormDataUpdateBefore stores its object in the shared udo member, and OnFormDataUpdateAfter
 * reuses it, so these two handlers must run in that order. After a load or an update, related data
 * for the batch's item code and distribution number is reloaded into the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        public AdditionalBatchDetailsDataEventHanlder() : base() { }

        /// <summary>
        /// Loads the form values into a new object, then calls LoadToFormBeforeAdd. A false result
        /// cancels the add with the object's ErrorDescription, and a true result lets it go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from redrawing while it changes. The finally block
                // unfreezes it even when an exception is caught, so the form never stays frozen.
                form.Freeze(true);

                IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form);
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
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
        public override void OnFormDataUpdateBefore(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // Assigns the shared udo member rather than a local, because OnFormDataUpdateAfter
                // finishes the update on this same object.
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                ((API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                if (!((API.Core.UIUDOBean)udo).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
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

        /// <summary>
        /// Continues the object prepared in OnFormDataUpdateBefore. AfterUpdate is told whether the
        /// update succeeded, and the form is then refilled from the object.
        /// </summary>
        public override void OnFormDataUpdateAfter(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up through the application by its FormUID rather than taken from
            // CurrentForm.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // Declared outside the try so that LoadReturnsData can use them after the finally
            // block has unfrozen the form.
            string itemCode = null, distNumber = null;

            try
            {
                form.Freeze(true);
                (udo as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as API.Core.UIUDOBean).LoadToForm(form);

                itemCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;

                // Item throws when the "Load" data source does not exist yet. The catch then
                // creates it as a short number of length 5 before setting it to "1", so the first
                // update on a form adds the source.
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
            // An exception in the try above has no catch here, so it propagates and this reload is
            // skipped.
            API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, itemCode, distNumber);
        }
        public override void OnFormDataDeleteBefore(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;

            try
            {
                form.Freeze(true);

                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form);
                // Only the failure path calls SetBubbleEvent. A false CanDelete cancels the delete
                // with the object's error description.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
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

        /// <summary>
        /// Reloads four related data sets, all keyed by the U_ItemCode and U_DistNumber read into
        /// the freshly loaded object. An exception in any of them cancels the event and skips the
        /// loads after it.
        /// </summary>
        public override void OnFormDataLoadAfter(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;

                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                ((API.Core.UIUDOBean)udo).LoadToFormAfterLoad(form);

                // Unlike the three loads below, this one receives the form's DataTables collection
                // rather than the form.
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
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

            // String.Equals compares ordinally, so only an exact, case-sensitive match of the form
            // type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
        }
    }
}
