/*
 * Checks and loads a DORBEFEN_OTAdtBtch document on its SAP Business One form around add, update,
 * delete and load events. Each handler freezes the form, builds a fresh document through
 * UdoFactoryClass, fills it from the form with LoadFromForm, then runs a check or reload and
 * reports the result through SetBubbleEvent. Update is split in two: update-before keeps its
 * document in the udo member and update-after reuses that instance, so update-before must run
 * first. After a load or an update, related data for the document's U_ItemCode and U_DistNumber is
 * pulled onto the form.
 */
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        public AdditionalBatchDetailsDataEventHanlder()
        {
        }

        /// <summary>
        /// LoadToFormBeforeAdd decides whether the add may proceed; on false, SetBubbleEvent gets
        /// false with the document's ErrorDescription, and on an exception it gets false with the
        /// exception's message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form srewpForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document writes back; the finally block
                // unfreezes on every path, including exceptions.
                srewpForm.Freeze(true);
                IAdditionalBatchDetails doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTAdtBtch) as
                        IAdditionalBatchDetails;

                (doc as UIUDOBean).LoadFromForm(srewpForm);
                if ((doc as UIUDOBean).LoadToFormBeforeAdd(srewpForm) == false)
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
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
                srewpForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form srewpForm = businessObjectInfo.CurrentForm;
            try
            {
                srewpForm.Freeze(true);

                // Stored in udo rather than a local because OnFormDataUpdateAfter calls
                // AfterUpdate and LoadToForm on this same instance; if this step has not run, that
                // handler works on whatever udo last held.
                udo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTAdtBtch) as
                        IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(srewpForm, true);
                if ((udo as UIUDOBean).LoadToFormBeforeUpdate(srewpForm) == false)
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
                srewpForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form srewpForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            string itemCode = null, distNumber = null;
            try
            {
                // AfterUpdate receives ActionSuccess so the stored document learns whether the
                // update went through, and LoadToForm then writes it back to the form.
                srewpForm.Freeze(true);

                (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (udo as UIUDOBean).LoadToForm(srewpForm);
                // Copied out so the returns data can load after the form is unfrozen; an exception
                // earlier in this block leaves the method after the finally, so that load is
                // skipped.
                itemCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;
                try
                {
                    // Item throws when no user data source named Load exists yet, so the catch
                    // creates it as a short number of size 5 and sets it; later updates take the
                    // first path.
                    srewpForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    srewpForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    srewpForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                srewpForm.Freeze(false);
            }

            global::CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(srewpForm, itemCode, distNumber);
        }

        /// <summary>
        /// Only a refusal is signalled: a false CanDelete or an exception passes false and a
        /// message to SetBubbleEvent, while an allowed delete sets nothing here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form srewpForm = businessObjectInfo.CurrentForm;
            IAdditionalBatchDetails doc =
                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTAdtBtch) as
                    IAdditionalBatchDetails;
            try
            {
                srewpForm.Freeze(true);

                (doc as UIUDOBean).LoadFromForm(srewpForm);
                if (doc.CanDelete() == false)
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                srewpForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form srewpForm = businessObjectInfo.CurrentForm;
            try
            {
                srewpForm.Freeze(true);
                IAdditionalBatchDetails doc =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTAdtBtch) as
                        IAdditionalBatchDetails;
                (doc as UIUDOBean).LoadFromForm(srewpForm);
                (doc as UIUDOBean).LoadToFormAfterLoad(srewpForm);
                // These four loads run in order, each keyed by U_ItemCode and U_DistNumber; the
                // quality control report takes only the form's data tables, the others take the
                // whole form.
                global::CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(srewpForm.DataSources.DataTables, doc.U_ItemCode,
                    doc.U_DistNumber);
                global::CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(srewpForm, doc.U_ItemCode, doc.U_DistNumber);
                global::CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(srewpForm, doc.U_ItemCode, doc.U_DistNumber);
                global::CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(srewpForm, doc.U_ItemCode, doc.U_DistNumber);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                srewpForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_AdtBtch reach the handlers above.
            return businessObjectInfo.FormTypeEx
                .Equals("DORBEFEN_AdtBtch");
        }
    }
}
