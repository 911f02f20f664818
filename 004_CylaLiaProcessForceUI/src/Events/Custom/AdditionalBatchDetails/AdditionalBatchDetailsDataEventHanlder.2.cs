/*
 * Runs the add, update, delete and load data events for forms of type "DORBEFEN_AdtBtch", checking
 * and refreshing an additional batch details document. Each handler freezes the form, gets a
 * document from UdoFactoryClass, reads the form into it and, in the before events, cancels the
 * action through SetBubbleEvent with the document's error text when a check fails. The update
 * before event keeps its document in the udo field, and the update after event reuses that
 * instance, so the two must run in that order on the same handler. The load and update after
 * events also fill related data keyed by U_ItemCode and U_DistNumber.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using System.Windows.Forms;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using SBObob = SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        // The document read from the form before an update, which the update's after event writes back.
        private IAdditionalBatchDetails udo;

        public AdditionalBatchDetailsDataEventHanlder()
        {
        }

        /// <summary>
        /// Cancels the add with the document's ErrorDescription when LoadToFormBeforeAdd returns
        /// false. An exception in the inner block also cancels it, using the exception message
        /// instead of throwing.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            // This local hides the udo field, so adding never replaces the document kept for the
            // update after event.
            IAdditionalBatchDetails udo;

            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {

                    // Freezing stops the form redrawing while the document reads and writes it,
                    // and the finally block unfreezes it even on failure.
                    form.Freeze(true);
                    udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;

                    udo.LoadFromForm(form);

                    if (!udo.LoadToFormBeforeAdd(form))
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
            catch (Exception e)
            {

                // Only a failure outside the inner try, such as reading CurrentForm, gets here,
                // and it is rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;

            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {

                    form.Freeze(true);
                    // Sets the field, not a local, so OnFormDataUpdateAfter works on this same
                    // instance.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;

                    udo.LoadFromForm(form, true);

                    if (!udo.LoadToFormBeforeUpdate(form))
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
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;

            try
            {
                // Gets the form from the application by FormUID instead of from CurrentForm.
                form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                // These are declared outside the inner try so LoadReturnsData can use them after
                // the form is unfrozen.
                string itemCode = null;
                string distNumber = null;

                try
                {
                    form.Freeze(true);
                    (udo as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    udo.LoadToForm(form);
                    itemCode = udo.U_ItemCode;
                    distNumber = udo.U_DistNumber;
                    try
                    {
                        // Item throws when the "Load" data source does not exist yet. The catch
                        // then adds it as a short number of length 5 and sets it. So the first
                        // update adds it and later updates reuse it.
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
                // Runs after the unfreeze and outside the inner try, so its exceptions reach the
                // outer catch and are rethrown.
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, itemCode, distNumber);
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Unlike add and update, this never calls SetBubbleEvent(true), so a delete that passes
        /// CanDelete leaves the bubble state unchanged.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            IAdditionalBatchDetails udo;

            try
            {
                form = businessObjectInfo.CurrentForm;
                // Created before the inner try, so a factory failure is rethrown rather than
                // cancelling the delete, and the form is never frozen.
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);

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
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            IAdditionalBatchDetails udo;

            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;

                    udo.LoadFromForm(form);
                    udo.LoadToFormAfterLoad(form);

                    // The four loaders run in order with the document's item code and
                    // U_DistNumber. An exception in any one skips the rest and is reported through
                    // SetBubbleEvent(false).
                    API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                    API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log(AttributeExclude = false)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            {

                // Equals is an exact, case-sensitive match, so only forms whose FormTypeEx is
                // exactly "DORBEFEN_AdtBtch" reach these handlers.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
            }
        }
    }
}
