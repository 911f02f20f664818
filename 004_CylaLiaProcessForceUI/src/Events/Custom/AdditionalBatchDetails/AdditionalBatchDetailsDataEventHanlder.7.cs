/*
 * Hooks SAP Business One data events for the "DORBEFEN_AdtBtch" form so that adding, updating,
 * deleting and loading a record go through an additional-batch-details document object. Each
 * before-event builds that object from the form, runs its checks and reports the outcome through
 * SetBubbleEvent. The load and update-after events write data back and fill related data keyed by
 * item code and distribution number. The update path shares state: OnFormDataUpdateBefore stores
 * its object in the class member udo and OnFormDataUpdateAfter reads that same object, so the
 * after-event relies on the before-event having run first. Each of the five form-data handlers
 * freezes the form while it works and unfreezes it in a finally block.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        /// <summary>
        /// Reads the form values into a new document object and lets LoadToFormBeforeAdd decide. A
        /// false result signals false with the object's ErrorDescription, and a true result signals
        /// true. An exception in these steps becomes a false signal carrying the exception message
        /// instead of propagating.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while fields are read and written. The
                    // finally block unfreezes it even when a step throws, so the form is not left
                    // frozen.
                    form.Freeze(true);
                    var udo =
                        UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udtAdditionalBatchDetails) as
                            CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean)
                                    .LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    else
                    {
                        this.SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same pattern as OnFormDataAddBefore, but validates through
        /// LoadToFormBeforeUpdate and passes an extra true argument to LoadFromForm.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Assigns the class member rather than a local, so OnFormDataUpdateAfter can
                    // reuse this object. A new object replaces it on every update.
                    udo =
                        UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udtAdditionalBatchDetails) as
                            CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean)
                                    .LoadToFormBeforeUpdate(form))
                    {
                        this.SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    else
                    {
                        this.SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after the update has been processed. It passes ActionSuccess to AfterUpdate on the
        /// object kept by OnFormDataUpdateBefore, writes that object back to the form, then reloads
        /// returns data for its item code and distribution number. The form is looked up by FormUID
        /// instead of CurrentForm. Unlike the before-events, failures here are not turned into a
        /// signal and propagate once the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                string itemcode = null;
                string distnumber = null;
                try
                {
                    form.Freeze(true);
                    (udo as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // The codes are copied out so that LoadReturnsData can run after the finally
                    // block has unfrozen the form.
                    itemcode = udo.U_ItemCode;
                    distnumber = udo.U_DistNumber;
                    try
                    {
                        // Sets the "Load" user data source to "1". If the source does not exist
                        // yet, Item throws, and the catch creates it as a short number of size 5
                        // before setting the value, so later updates find it already present.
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
                CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, itemcode,distnumber);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only a failing CanDelete or an exception signals false. When deletion is allowed, no
        /// signal is set here. The object is created before the inner try, so a factory failure
        /// skips the freeze and reaches the outer catch instead of becoming a false signal.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                var udo =
                    UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udtAdditionalBatchDetails) as
                        CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                try
                {
                    form.Freeze(true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        this.SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, refreshes the object from the form and lets LoadToFormAfterLoad
        /// adjust the form. It then fills four related sets for the record's item code and
        /// distribution number: the quality control report goes into the form's data tables, while
        /// complaints, returns and inventory data are loaded through the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo =
                       UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udtAdditionalBatchDetails) as
                           CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);

                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The string comparison is ordinal and case-sensitive, so a form type differing only in
        /// letter case is not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_AdtBtch" are handled, matching the EnableEvent
                // attribute on the class.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
