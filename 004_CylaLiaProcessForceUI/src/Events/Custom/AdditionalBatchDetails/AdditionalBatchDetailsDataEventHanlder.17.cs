/*
 * Handles the SAP Business One form data events for the form type DORBEFEN_AdtBtch. Before an add,
 * update or delete, it builds an additional batch details document from the form and checks it,
 * and a failed check or any exception cancels the action with a message through
 * SetBubbleEvent(false, ...). After a load, it fills the related quality control, complaints,
 * returns and inventory data for the batch's item code and distribution number. The form is frozen
 * while each handler runs and unfrozen in a finally block, so an exception cannot leave it frozen.
 * The update-before handler stores its document in the class-level udo, and the update-after
 * handler reads that same instance, so the two must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using AdditionalBatchDetailsDocument = CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{


    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder: ApplicationDataEvent
    {
        /// <summary>
        /// Creates a fresh document, copies the form's values into it, then lets
        /// LoadToFormBeforeAdd decide the outcome; false cancels the add with the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
         
            SAPbouiCOM.Form baseForm = businessObjectInfo.CurrentForm;
            try
            {
                baseForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(baseForm);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(baseForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);

                }
            }
            catch(Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }

            finally
            {
                baseForm.Freeze(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            Form baseForm = businessObjectInfo.CurrentForm;

            try
            {
                baseForm.Freeze(true);
                // This assigns the class-level udo rather than a local, because
                // OnFormDataUpdateAfter later calls AfterUpdate and LoadToForm on this same
                // instance.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(baseForm,true);

                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(baseForm))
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
                baseForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // The form is looked up by FormUID through the application here, rather than taken
            // from CurrentForm as in the other handlers.
            Form baseForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // These are declared outside the try so their values are still in scope for the
            // LoadReturnsData call after the finally.
            string itemCode = null;
            string distNumber = null;

            try
            {
                baseForm.Freeze(true);

                (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(baseForm);
                itemCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;
                try
                {
                    // Item throws when no "Load" user data source exists yet; the catch then adds
                    // it as a short number of length 5 and sets it, so it ends up "1" either way.
                    baseForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    baseForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    baseForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                baseForm.Freeze(false);
            }
            // There is no catch in this handler, so this line runs only when the try block
            // completed; an exception goes to the caller after the form is unfrozen.
            AdditionalBatchDetailsDocument.LoadReturnsData(baseForm, itemCode, distNumber);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            SAPbouiCOM.Form baseForm = businessObjectInfo.CurrentForm;

            // The document is created before the try, so an exception from the factory is not
            // turned into a veto by the catch below.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;

            try
            {
                baseForm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(baseForm);

                // This handler only ever cancels; when CanDelete returns true it makes no
                // SetBubbleEvent call.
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
                baseForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            SAPbouiCOM.Form baseForm = businessObjectInfo.CurrentForm;
            try
            {
                baseForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(baseForm);
                (udo as UIUDOBean).LoadToFormAfterLoad(baseForm);
                // All four loaders use the same item code and distribution number read from the
                // loaded document; the quality control report gets only the form's DataTables, the
                // others get the whole form.
                AdditionalBatchDetailsDocument.LoadQualityControlReport(baseForm.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetailsDocument.LoadComplaintsData(baseForm, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetailsDocument.LoadReturnsData(baseForm, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetailsDocument.LoadInventoryData(baseForm, udo.U_ItemCode, udo.U_DistNumber);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                baseForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to the same form type that is named in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
        }
    }
}
