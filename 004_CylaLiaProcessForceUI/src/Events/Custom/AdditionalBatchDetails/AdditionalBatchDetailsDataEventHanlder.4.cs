/*
 * Runs the form data events of the "DORBEFEN_AdtBtch" form through an IAdditionalBatchDetails
 * document made by the factory. Before add, update and delete, it copies the form into the
 * document and cancels the event with an error text when the document's check fails. An update is
 * split across two handlers: OnFormDataUpdateBefore stores the document in udo, and
 * OnFormDataUpdateAfter reads that same object, so the before handler must run first. After a load
 * or update, the document's U_ItemCode and U_DistNumber drive the extra data tables on the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    using AdditionalBatchDetails = CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails;

    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        public AdditionalBatchDetailsDataEventHanlder()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing here and unfreezing in finally means the form redraws once, even when
                // an exception is thrown.
                form.Freeze(true);
                IAdditionalBatchDetails udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                (udo as UIUDOBean).LoadFromForm(form);
                // Only this call decides the add: false cancels it with the document's
                // ErrorDescription, and true lets it go on.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception e)
            {
                // Any exception also cancels the add and shows its message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This assigns udo rather than a local variable, so OnFormDataUpdateAfter calls
                // AfterUpdate on the same instance that was checked here.
                udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID rather than read from CurrentForm.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            string itemCode = null;
            string distNumber = null;
            try
            {
                form.Freeze(true);
                (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);
                // These are copied into locals so LoadReturnsData can use them after the freeze is
                // released.
                itemCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;
                try
                {
                    // Sets the "Load" user data source to "1". If reading it throws, the catch
                    // adds it as a short number of size 5 and then sets it.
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
            // This runs outside the freeze. There is no catch above, so an exception in the try
            // skips this call and reaches the caller.
            AdditionalBatchDetails.LoadReturnsData(form, itemCode, distNumber);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The document is created before the try, so a failure here is not turned into a
            // cancelled event.
            IAdditionalBatchDetails udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // The delete is only cancelled when CanDelete is false. Otherwise no bubble value
                // is set here.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAdditionalBatchDetails udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // All four loaders get the same item code and U_DistNumber read from the form.
                AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                AdditionalBatchDetails.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses an exact, case-sensitive match on the same form type named in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
        }
    }
}
