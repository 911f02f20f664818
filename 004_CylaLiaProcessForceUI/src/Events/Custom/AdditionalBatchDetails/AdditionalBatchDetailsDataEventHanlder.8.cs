/*
 * Checks and refreshes the additional batch details form around its SAP Business One data events.
 * Before an add, update or delete, each handler builds a document object from the form's values
 * and runs that document's check. If the check fails, or an exception is thrown, the handler
 * cancels the event through SetBubbleEvent with the document's error text or the exception
 * message. After a record loads, the form is refilled and related quality-control, complaints,
 * returns and inventory data are loaded for the item code and batch number. The update path needs
 * a set order: OnFormDataUpdateBefore stores the document in the class member udo, and
 * OnFormDataUpdateAfter reuses it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    using AdditionalBatchDetailsDocument = CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails;

    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        public AdditionalBatchDetailsDataEventHanlder()
        {
        }

        /// <summary>
        /// A fresh document is filled from the form, and LoadToFormBeforeAdd decides the outcome. A
        /// false result cancels the add with the document's ErrorDescription, and true lets it
        /// continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while values are read and written.
                    // The finally block unfreezes it even when a step throws.
                    form.Freeze(true);
                    var udo = (IAdditionalBatchDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ot_AdtBtch);

                    ((UIUDOBean)udo).LoadFromForm(form);
                
                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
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
                    // An exception while reading or checking cancels the add and shows its message
                    // instead of letting the add go ahead.
                    SetBubbleEvent(false, ex.Message);

                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This works like the add check, but LoadFromForm is called with true here and the result
        /// comes from LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    // The class member udo is assigned here, not a local variable, so that
                    // OnFormDataUpdateAfter can reuse this same document once the save has run.
                    udo = (IAdditionalBatchDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ot_AdtBtch);
                    ((UIUDOBean)udo).LoadFromForm(form, true);
                    if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(form))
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
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This relies on udo having been set by OnFormDataUpdateBefore. The form is found by
        /// FormUID through the application rather than taken from CurrentForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);


                // These are declared outside the frozen block so that the call to LoadReturnsData
                // after unfreezing can read the values captured inside it.
                string item=null;
                string lotNumber=null;

                try
                {
                    form.Freeze(true);
                    ((UDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((UIUDOBean)udo).LoadToForm(form);

                    item = udo.U_ItemCode;
                    lotNumber=udo.U_DistNumber;
                    try
                    {

                        // The user data source Load is set to "1". If reading it throws because
                        // the form does not have it yet, the catch adds it as a short number of
                        // size 5 and then sets it.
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
                // Returns data is reloaded only after the form is unfrozen, using the item code
                // and batch number read from the updated document.
                AdditionalBatchDetailsDocument.LoadReturnsData(form, item, lotNumber);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The delete is cancelled only when CanDelete returns false or an exception occurs.
        /// Otherwise the bubble event is left as it was.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var udo = (IAdditionalBatchDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ot_AdtBtch);



                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)udo).LoadFromForm(form);
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);


                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the item code and batch number are read from the form. Four
        /// related data sets are then loaded for that batch.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = (IAdditionalBatchDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ot_AdtBtch);
                    ((UIUDOBean)udo).LoadFromForm(form);
                    ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                    // The quality control report gets only the form's DataTables, while the other
                    // three loaders are given the whole form.
                    AdditionalBatchDetailsDocument.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                    AdditionalBatchDetailsDocument.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    AdditionalBatchDetailsDocument.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    AdditionalBatchDetailsDocument.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
                    
                }
                catch (Exception ex)
                {
                    // If one loader throws, the loaders after it are skipped, and the message is
                    // passed to SetBubbleEvent.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_AdtBtch are handled; every other form's data events are
        /// ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is case-sensitive and ordinal, so the form type must match the
            // EnableEvent value exactly.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
        }
    }


}
