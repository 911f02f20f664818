/*
 * Handles data events for forms of type DORBEFEN_AdtBtch, wrapping each event in a document object
 * that the factory builds for type DORBEFEN_OADD. Before add, update and delete, the object is
 * filled from the form, and its checks decide whether the action goes ahead, with any error text
 * passed to SetBubbleEvent. After a load, the form is refreshed, and quality control, complaints,
 * returns and inventory data are loaded for the item code and batch number. The update pair shares
 * state: OnFormDataUpdateBefore stores the object in the class's udo member and
 * OnFormDataUpdateAfter reuses it, so the before event must run first.
 */
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_AdtBtch")]

    public partial class AdditionalBatchDetailsDataEventHanlder : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public AdditionalBatchDetailsDataEventHanlder()
        {
        }
        /// <summary>
        /// Builds a fresh local object, copies the form values into it, then lets
        /// LoadToFormBeforeAdd validate them; a false result blocks the add with the object's error
        /// text.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends form redraw while values move, and the finally block always
                // unfreezes, even when an exception is turned into a blocked event.
                form.Freeze(true);
                var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OADD) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;

                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                if (!((udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form)))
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
                // Any exception also blocks the action, showing only the exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This is assigned without var, so it sets the shared member that
                // OnFormDataUpdateAfter later reads, unlike the locals in the other handlers.
                udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OADD) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;

                ((udo as API.Core.UIUDOBean)).LoadFromForm(form, true);
                if (!((udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form)))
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

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var application = GetApplication();
            // The form is looked up by FormUID through the application rather than taken from
            // CurrentForm.
            var form = application.Forms.Item(businessObjectInfo.FormUID);
            string itemcode = null;
            string distnumber = null;
            try
            {
                // AfterUpdate is told whether the update succeeded, the object is written back to
                // the form, and its item code and batch number are kept for the reload below.
                // There is no catch here, so exceptions propagate once the form is unfrozen.
                form.Freeze(true);
                (udo as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                itemcode = udo.U_ItemCode;
                distnumber = udo.U_DistNumber;
                
                try
                {
                    // Item throws when the "Load" source does not exist yet, so the catch creates
                    // it as a short number of length 5 and sets it; either way the value ends up
                    // as "1".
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
            // This runs outside the freeze, and only if the block above finished without an
            // exception, refreshing returns data for the updated batch.
            API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, itemcode, distnumber);
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The object is created before the try, so a factory failure here is not turned into a
            // blocked event.
            var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OADD) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
            try
            {
                form.Freeze(true);
                ((udo as API.Core.UIUDOBean).LoadFromForm(form));
                // Only a failed CanDelete blocks the delete; on success the bubble setting is left
                // untouched.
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

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OADD) as API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;

                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // All four loaders use the item code and batch number just read from the form; the
                // quality control report gets the form's DataTables, while the others get the
                // whole form.
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(form,udo.U_ItemCode, udo.U_DistNumber);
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

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for this exact form type, compared with string.Equals, which is
            // ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
        }
    }
}
