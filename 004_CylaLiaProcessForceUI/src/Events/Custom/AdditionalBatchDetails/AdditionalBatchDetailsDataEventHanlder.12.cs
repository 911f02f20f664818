/*
 * Handles data events for the additional batch details form. Before add, update or delete, it
 * builds a document object from the form's fields through the factory and asks that object to
 * prepare or check itself. If the object refuses, SetBubbleEvent cancels the action with the
 * object's error text. Update is split across two calls: the before handler stores the document in
 * the class's udo field, and the after handler reuses that same instance, so the before call must
 * run first. After load and after update, it refills the form's related data keyed by item code
 * and distribution number. Every handler freezes the form while working and unfreezes it in
 * finally.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Parameters;
using CylaLia.Core.UI.Validation;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public AdditionalBatchDetailsDataEventHanlder()
            : base()
        {
        }

        /// <summary>
        /// Loads the form into a fresh document and lets LoadToFormBeforeAdd accept or reject it. A
        /// false result cancels the add with the document's ErrorDescription, and any exception
        /// cancels it with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Assigns the shared udo field rather than a local, because OnFormDataUpdateAfter
                // reads this same instance. Only the update path passes true to LoadFromForm.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Has no catch, so an exception from AfterUpdate or LoadToForm leaves the method after the
        /// form is unfrozen, and LoadReturnsData is not reached.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Looks the form up by FormUID through the application instead of using CurrentForm.
            SAPbouiCOM.Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            string itemCode = null;
            string distNumber = null;
            try
            {
                form.Freeze(true);
                (this.udo as UDOBean).AfterUpdate(
                    businessObjectInfo.ActionSuccess);
                (this.udo as UIUDOBean).LoadToForm(form);
                // Item code and distribution number are copied out so that the returns reload can
                // run after the freeze is lifted.
                itemCode = udo.U_ItemCode;
                distNumber = udo.U_DistNumber;
                try
                {
                    // Sets the Load flag to 1. If the user data source does not exist yet, Item
                    // throws, and the catch creates it as a short number of size 5 before setting
                    // it.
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

            API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, itemCode, distNumber);

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // Only a false CanDelete vetoes the delete; when it returns true, no bubble value
                // is set here.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx equals the same string given to the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Each loader uses the item code and distribution number read from the form into
                // the document. A failure in any of them skips the loaders after it and sets the
                // bubble to false.
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

    }
}
