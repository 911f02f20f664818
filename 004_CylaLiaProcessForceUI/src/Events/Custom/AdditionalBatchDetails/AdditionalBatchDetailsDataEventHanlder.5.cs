/*
 * Handles data events for forms of type DORBEFEN_AdtBtch, which HandleEvent selects. Before add,
 * update and delete, each handler creates a fresh document from the factory and fills it from the
 * form. The document's checks then decide whether the event goes on; on failure the handler passes
 * along the document's error text or the exception message. The update path spans two events:
 * OnFormDataUpdateBefore keeps its document in udo, and OnFormDataUpdateAfter reuses that same
 * object to finish the update and refill the form. After a load, the form is refilled and its
 * quality control, complaints, returns and inventory data are loaded for the record's U_ItemCode
 * and U_DistNumber.
 */
#region

using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails {
    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            global::SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try {
                // Freezing stops the form from repainting while it is filled. The finally block
                // unfreezes it on every exit from the try, including when a step throws.
                oForm.Freeze(true);

                IAdditionalBatchDetails udo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_AdtBtch) as IAdditionalBatchDetails;
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);
                // A false result cancels the add and shows the document's ErrorDescription; true
                // lets the add go ahead.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            } catch (Exception ex) {
                SetBubbleEvent(false, ex.Message);
            } finally {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            global::SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try {
                oForm.Freeze(true);

                // This is assigned to the shared udo rather than a local, because
                // OnFormDataUpdateAfter reads this same object once the update has run.
                udo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_AdtBtch) as IAdditionalBatchDetails;
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm, true);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            } catch (Exception ex) {
                SetBubbleEvent(false, ex.Message);
            } finally {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            global::SAPbouiCOM.Form oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            String itemCode = null; 
            String distNumber = null;
            try {
                oForm.Freeze(true);
                (udo as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as API.Core.UIUDOBean).LoadToForm(oForm);
                // These are copied into locals so the returns data can be loaded after the form is
                // unfrozen.
                itemCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;
                try {
                    // This sets the Load user data source to 1. If the Item lookup throws, the
                    // catch adds a short-number source named Load of size 5 and then sets it.
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                } catch (Exception ex) {
                    oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            } finally {
                oForm.Freeze(false);
            }


            // This runs only if every step above completed, because this handler has no catch and
            // an exception leaves the method before this line.
            API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(oForm, itemCode, distNumber);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            global::SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;

            IAdditionalBatchDetails udo =
                UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_AdtBtch) as IAdditionalBatchDetails;
            try {
                oForm.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);
                // Only a failed CanDelete cancels the delete; when it passes, the bubble state is
                // left as it was.
                if (!(udo as API.Core.IUDOBean).CanDelete()) 
                   SetBubbleEvent(false, udo.ErrorDescription);

            } catch (Exception ex) {
                SetBubbleEvent(false, ex.Message);
            } finally {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            global::SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try {
                oForm.Freeze(true);
                IAdditionalBatchDetails udo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_AdtBtch) as IAdditionalBatchDetails;
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(oForm);
                // All four loaders use the U_ItemCode and U_DistNumber that the document read from
                // the form. The quality control loader takes the form's DataTables, and the other
                // three take the form itself.
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(oForm.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(oForm,udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(oForm, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(oForm, udo.U_ItemCode, udo.U_DistNumber);

            } catch (Exception ex) {
                SetBubbleEvent(false, ex.Message);
            } finally {
                oForm.Freeze(false);
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            // Only forms of type DORBEFEN_AdtBtch are handled by this class.
            var ok= businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
            return ok;
        }
    }
}
