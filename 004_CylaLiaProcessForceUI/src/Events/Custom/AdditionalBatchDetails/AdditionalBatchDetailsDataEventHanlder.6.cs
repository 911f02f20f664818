/*
 * Form data events for the additional batch details form pass the form's contents through a
 * document object built by the factory. Before add, update and delete, that object reads the form
 * and then validates it; when validation fails, the event is cancelled with the object's error
 * text. The update-before handler keeps its object in the class-level udo member, and the
 * update-after handler relies on it, so the two must run in that order. After a load, four related
 * data sets are refreshed for the record's item code and dist number, and after an update the
 * returns data is refreshed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using PostSharp.Patterns.Diagnostics;
using System;
using AdditionalBatchDetailsDocument = CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        /// <summary>
        /// Excluded from PostSharp logging.
        /// </summary>
        [Log(AttributeExclude = true)]
        public AdditionalBatchDetailsDataEventHanlder()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A fresh object is built from the form on each add, so no state from earlier
                // events carries over.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and shows udo.ErrorDescription, and
                // SetBubbleEvent(true) lets it go on; an exception also cancels it, with the
                // exception's message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                // Runs on every path, so the form is never left frozen after a failure.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This assigns the shared udo member rather than a local, so OnFormDataUpdateAfter
                // can use this same object.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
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
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by its UID through the application rather than taken from
            // CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            string ItemCode = null, DistNumber = null;
            try
            {
                // There is no catch here, so an exception goes to the caller once the form is
                // unfrozen, and the returns reload below is skipped.
                form.Freeze(true);
                (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);
                ItemCode = udo.U_ItemCode;
                DistNumber = udo.U_DistNumber;
                try
                {
                    // Reading Item throws when the "Load" source is absent, and the catch then
                    // creates it before setting it; either way it ends up holding "1".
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

            // Runs after unfreezing, using the values copied out inside the try.
            AdditionalBatchDetailsDocument.LoadReturnsData(form, ItemCode, DistNumber);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // Only a refusal changes the event result; when CanDelete passes, SetBubbleEvent
                // is not called at all.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // All four loaders key on the same item code and dist number read back from the
                // form.
                AdditionalBatchDetailsDocument.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetailsDocument.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetailsDocument.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetailsDocument.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A case-sensitive match against the same form type given in EnableEvent; any other
            // form's events are left alone.
            var result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
            return result;
        }
    }
}
