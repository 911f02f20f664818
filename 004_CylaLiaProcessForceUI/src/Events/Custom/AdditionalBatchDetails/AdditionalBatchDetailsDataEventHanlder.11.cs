/*
 * Handles SAP Business One data events for forms of type DORBEFEN_AdtBtch by building an
 * additional-batch-details document through UdoFactoryClass, filling it from the form and letting
 * it validate or refresh that form. Before add, update and delete, the document's verdict goes to
 * SetBubbleEvent, so a false result with its error text blocks the action. OnFormDataUpdateBefore
 * stores its document in the shared udo field and OnFormDataUpdateAfter works on that same object,
 * so for one update they must run in that order. After load and update, related data for the
 * document's U_ItemCode and U_DistNumber is loaded into the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
    {
        public AdditionalBatchDetailsDataEventHanlder()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while data moves between it and the
                    // document; the finally block unfreezes it even when a step throws.
                    form.Freeze(true);

                    // A local document is used here, so the add does not touch the shared udo
                    // field.
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;

                    (udo as UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd decides whether the add may go ahead; on false, the
                    // document's ErrorDescription is passed along as the add is blocked.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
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
                    // An exception while reading or checking also blocks the add, with the
                    // exception text as the message, instead of escaping the handler.
                    SetBubbleEvent(false, ex.Message);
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // This assigns the class field rather than a local, so OnFormDataUpdateAfter
                    // later works on this same document; no other handler here sets it.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;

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
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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
            try
            {
                // Unlike the other handlers, the form is looked up by FormUID through the
                // application's form collection.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                // These are declared outside the inner try so the values read there survive the
                // finally block and reach LoadReturnsData below.
                string ItemCode = null;
                string DistNumber = null;
                try
                {
                    form.Freeze(true);

                    (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                    (udo as UIUDOBean).LoadToForm(form);

                    // They are read after LoadToForm, so they reflect the document as it stands
                    // after AfterUpdate.
                    ItemCode = udo.U_ItemCode;
                    DistNumber = udo.U_DistNumber;

                    try
                    {
                        // Item throws when the Load data source does not exist yet, so the catch
                        // adds it as a short number of size 5 and then sets it; either way Load
                        // ends as 1.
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

                // This runs after the form is unfrozen, and only when the inner block finished,
                // because exceptions there are not caught before the outer rethrow.
                CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, ItemCode, DistNumber);
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // The document is created outside the inner try, so a factory failure is rethrown
                // rather than turned into a blocked delete.
                CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;
                try
                {
                    form.Freeze(true);

                    (udo as UIUDOBean).LoadFromForm(form);

                    // Only a refusal from CanDelete blocks the delete; when it returns true, the
                    // bubble flag is left unchanged.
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
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.IAdditionalBatchDetails;

                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);

                    // LoadQualityControlReport receives the form's DataTables collection, while
                    // the other three loaders take the whole form; all four use the values just
                    // read from it.
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
                    CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
                }
                catch (Exception ex)
                {
                    // A failure in any loader sets the bubble flag to false with its message, and
                    // the loaders after the failing one are skipped.
                    SetBubbleEvent(false, ex.Message);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_AdtBtch are handled, matching the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
            }
            catch
            {
                throw;
            }
        }
    }
}
