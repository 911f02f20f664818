/*
 * Handles data events for additional batch details documents on the form type matched in
 * HandleEvent. Before an add, update or delete, each handler builds a document object from the
 * factory and fills it from the form. The document's checks then decide, through SetBubbleEvent,
 * whether the action goes on. After a load it refreshes the form and fills quality control,
 * complaints, returns and inventory data for the item code and distribution number. The udo field
 * set in OnFormDataUpdateBefore is read again in OnFormDataUpdateAfter, so the after handler
 * depends on the before handler of the same update having run.
 */
using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Core.Factory;

using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        #region AddEvent

        /// <summary>
        /// Builds a fresh document from the form and lets LoadToFormBeforeAdd validate it. A false
        /// result cancels the add with the document's ErrorDescription, and any exception cancels
        /// it with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while values are read and written. The finally
                // block unfreezes it even when an exception is thrown, and every data handler here
                // follows the same pattern.
                form.Freeze(true);

                IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
            return;
        } // OnFormDataAddBefore
        #endregion

        #region Update Event

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // Stored in the udo field rather than a local so that OnFormDataUpdateAfter can
                // call AfterUpdate and LoadToForm on this same object. Unlike the add path,
                // LoadFromForm gets true as a second argument.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
            return;
        } // OnFormDataUpdateBefore

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Looks the form up by FormUID among the application's open forms instead of using
            // CurrentForm as the other handlers do.
            SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            string itemCode = null;
            string distNumber = null;

            // There is no catch here. An exception, such as a null reference when udo was never
            // set, propagates after the finally unfreezes the form, and LoadReturnsData below is
            // then skipped.
            try
            {
                form.Freeze(true);
                (udo as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // Copied into locals so the values are still at hand for LoadReturnsData after the
                // try block ends.
                itemCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;

                try
                {
                    // If no user data source named Load can be fetched, the catch adds one as a
                    // short number of length 5 and sets it, so either way Load ends up as 1.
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

            // Runs after the form is unfrozen, reloading returns data for the item code and
            // distribution number taken from the updated document.
            CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, itemCode, distNumber);
        } // OnFormDataUpdateAfter
        #endregion

        #region DeleteEvent
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            // Created before the try block, so a failure in the factory call is not turned into a
            // cancelled event by the catch below.
            IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
            try
            {
                form.Freeze(true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete is false the delete is cancelled with its ErrorDescription, and
                // the return still runs the finally block. When it is true, no SetBubbleEvent call
                // is made here.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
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
            return;
        } // OnFormDataDeleteBefore
        #endregion

        #region Load Event
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // A local object, separate from the udo field used by the update handlers.
                IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // All four loads use the item code and distribution number of the document just
                // read from the form. Quality control gets only the form's data tables, the others
                // get the whole form.
                CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        } // OnFormDataLoadAfter
        #endregion

        /// <summary>
        /// Returns true only when the form type equals the one named in the EnableEvent attribute,
        /// and false for any other form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = false;

            // Ordinal comparison, so the form type must match "DORBEFEN_AdtBtch" exactly, case
            // included.
            result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch", StringComparison.Ordinal);

            return result;
        } // HandleEvent
    } // class AdditionalBatchDetailsDataEventHanlder
}
