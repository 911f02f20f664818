/*
 * Handles the data events of the "DORBEFEN_AdtBtch" form by building an IAdditionalBatchDetails
 * object from the factory, filling it from the form and letting it decide whether an add, update
 * or delete may go ahead. Every handler freezes the form while it works and unfreezes it in a
 * finally block, and a caught exception cancels the event with its message through
 * SetBubbleEvent(false, ...). Updates are split across two calls that share the udo member:
 * OnFormDataUpdateBefore creates and stores the object, and OnFormDataUpdateAfter reuses that
 * instance, so it relies on the before-handler having run first. After a load or an update, the
 * item code and dist number are taken from the object and used to fill related data on the form.
 */
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Events;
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
        /// Each add builds a new object from the form's contents. If LoadToFormBeforeAdd returns
        /// false, the add is cancelled and the object's ErrorDescription is shown. Otherwise the
        /// event continues.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from repainting while many fields are read and written.
                // The finally block unfreezes it even when an exception is caught.
                oForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception err)
            {
                SetBubbleEvent(false, err.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // This assigns the shared udo member rather than a local variable, because
                // OnFormDataUpdateAfter later reads this same instance.
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm, true);

                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(oForm))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception err)
            {
                SetBubbleEvent(false, err.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// The form is looked up by FormUID through the application. AfterUpdate receives the
        /// success flag, the form is refreshed from the object, and the item code and dist number
        /// are kept for reloading the returns data.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            string itemCode = null;
            string distNumber = null;
            try
            {
                oForm.Freeze(true);
                (udo as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as API.Core.UIUDOBean).LoadToForm(oForm);
                itemCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;
                // Setting "Load" to "1" assumes the user data source exists. If Item throws, the
                // catch adds the source as a short number of size 5 and then sets it.
                try
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
            // This runs after the finally block, so the form is already unfrozen. It runs only if
            // nothing escaped the try block, since this method has no catch.
            API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(oForm, itemCode, distNumber);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
            try
            {
                oForm.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);
                // The delete is blocked only when CanDelete returns false or an exception is
                // caught. Otherwise the bubble setting is left as it was.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (System.Exception err)
            {
                SetBubbleEvent(false, err.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(oForm);
                // The quality control report goes into the form's DataTables, while complaints,
                // returns and inventory receive the whole form. All four are keyed by the same
                // item code and dist number.
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(oForm.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(oForm, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(oForm, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(oForm, udo.U_ItemCode, udo.U_DistNumber);
            }
            catch (System.Exception err)
            {
                SetBubbleEvent(false, err.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits handling to forms whose FormTypeEx is exactly "DORBEFEN_AdtBtch"; the comparison
            // is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
        }
    }
}
