/*
 * Handles SAP Business One form data events for the additional batch details form. Adds, updates
 * and deletes are checked through a document object built by UdoFactoryClass, and related grids
 * are filled after a load. Each handler freezes the form and copies form values into the document.
 * Failures are reported through SetBubbleEvent with false and a message, which cancels the pending
 * action. The update handlers share state: OnFormDataUpdateBefore stores the document in udo and
 * OnFormDataUpdateAfter reuses that instance, so the after event relies on the before event having
 * run for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using SAPbouiCOM;
using System;
using DataTable = System.Data.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    using AdditionalBatchDetails = global::CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails;

    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a fresh document from the form, then lets LoadToFormBeforeAdd check it and write
        /// values back. A false result cancels the add and passes on the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redraw while values move between form and document, and
                    // the finally block unfreezes even when an exception is caught.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Batch_Addtional_Details) as IAdditionalBatchDetails;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception e)
                {
                    // An exception becomes a cancelled event carrying its message instead of
                    // leaving the handler.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Assigns the class-level udo rather than a local, so OnFormDataUpdateAfter
                    // can complete the update on this same instance.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Batch_Addtional_Details) as IAdditionalBatchDetails;
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Finishes an update by telling the stored document whether the update succeeded. It then
        /// refreshes the form and reloads the returns data for the batch.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                string itemCode = null;
                string distNb = null;

                try
                {
                    // Uses the udo stored by OnFormDataUpdateBefore, and AfterUpdate receives
                    // businessObjectInfo.ActionSuccess.
                    form.Freeze(true);
                    (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (udo as UIUDOBean).LoadToForm(form);
                    // The keys are copied out here because LoadReturnsData runs after the finally
                    // block, outside the frozen section.
                    itemCode = udo.U_ItemCode;
                    distNb = udo.U_DistNumber;
                    try
                    {
                        // Sets the "Load" user data source to 1. If setting it throws, as when the
                        // source does not exist yet, the catch adds it as a short number of size 5
                        // and sets it again.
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
                // This handler has no catch that calls SetBubbleEvent, so exceptions from here and
                // from the block above propagate to the caller.
                AdditionalBatchDetails.LoadReturnsData(form, itemCode, distNb);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // Here the document is created before the freeze, so a factory failure skips the
                // freeze and reaches the outer catch, which rethrows.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Batch_Addtional_Details) as IAdditionalBatchDetails;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    // Deletion is cancelled only when CanDelete returns false or an exception is
                    // caught; otherwise the bubble state is left unchanged.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The form already shows the loaded record, so the document is rebuilt from it
                    // and LoadToFormAfterLoad runs before the related data is filled.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Batch_Addtional_Details) as IAdditionalBatchDetails;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // The four loads are keyed by item code and distribution number.
                    // LoadQualityControlReport receives only the form's data tables, while the
                    // other three receive the whole form.
                    AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                    AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    AdditionalBatchDetails.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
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
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx equals "DORBEFEN_AdtBtch" are handled, the same
                // string passed to the EnableEvent attribute. A null FormTypeEx would throw, and
                // the catch rethrows it.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
