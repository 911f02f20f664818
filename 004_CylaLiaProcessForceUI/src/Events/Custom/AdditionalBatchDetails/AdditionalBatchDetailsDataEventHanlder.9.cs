/*
 * Handles data events for one form type, keeping a document object in step with the form around
 * add, update, delete and load. Each handler freezes the form, builds or reuses an
 * AdditionalBatchDetails document through UdoFactoryClass, copies the form's values into it and
 * lets it validate or refill the form. Returning false through SetBubbleEvent cancels the pending
 * action and shows the document's error text. The update pair must run in order:
 * OnFormDataUpdateBefore stores the document in the class member udo, and OnFormDataUpdateAfter
 * reads it back.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UDO;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using SAPbouiCOM;
using System;
using UDO = CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails;
namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        #region Methods

        public AdditionalBatchDetailsDataEventHanlder() : base() { }

        /// <summary>
        /// Builds a fresh document from the form. A false result from LoadToFormBeforeAdd cancels
        /// the add and shows ErrorDescription; a true result lets it proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails udo = null;
            try
            {
                // Freezing stops the form redrawing during the batch of changes, and the finally
                // block unfreezes it even when an exception is thrown.
                oForm.Freeze(true);

                udo = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while preparing the add cancels it and shows the exception
                // message.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                // This assigns the class member udo rather than a local, so OnFormDataUpdateAfter
                // works on the same object once the update completes.
                udo = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm, true);
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(oForm))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Looks the form up by FormUID through the application, then passes ActionSuccess to the
        /// document's AfterUpdate before reloading the form from the document.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);

            string itemCode = null, distnumber = null;

            try
            {
                oForm.Freeze(true);
                (udo as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);

                #region LoadReturnsGrid

                // Item code and batch number are copied out while the form is frozen so that the
                // returns grid can be reloaded after the form is unfrozen.
                itemCode = udo.U_ItemCode;
                distnumber = udo.U_DistNumber;

                #endregion LoadReturnsGrid

                #region Load Data on Tabs

                // Reading a user data source that is not on the form throws. The catch then adds
                // "Load" as a short number of size 5 and sets it to "1".
                try
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }

                #endregion Load Data on Tabs
            }
            finally
            {
                oForm.Freeze(false);
            }

            // This is reached only if the try block did not throw. Any exception from the update
            // steps propagates to the caller.
            UDO.LoadReturnsData(oForm, itemCode, distnumber);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;

            // A false result from CanDelete cancels the delete with ErrorDescription. When it
            // returns true, this handler leaves the bubble flag unchanged.
            CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
            try
            {
                oForm.Freeze(true);

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the document is rebuilt from the form, and each tab is filled for
        /// the loaded item code and batch number.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails udo = null;

            try
            {
                oForm.Freeze(true);

                udo = UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(oForm);

                #region Load Data on Tabs

                // The quality control report goes into the form's DataTables collection. The
                // complaints, returns and inventory loaders take the whole form.
                UDO.LoadQualityControlReport(oForm.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);

                UDO.LoadComplaintsData(oForm, udo.U_ItemCode, udo.U_DistNumber);
                UDO.LoadReturnsData(oForm, udo.U_ItemCode, udo.U_DistNumber);
                UDO.LoadInventoryData(oForm, udo.U_ItemCode, udo.U_DistNumber);

                #endregion Load Data on Tabs
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx exactly matches this string, with case-sensitive comparison,
        /// are passed to the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
        }

        #endregion Methods
    }
}
