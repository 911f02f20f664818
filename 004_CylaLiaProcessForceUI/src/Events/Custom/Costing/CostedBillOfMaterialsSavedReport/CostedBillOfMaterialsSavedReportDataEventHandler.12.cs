/*
 * Handles data events of the saved costed BOM report form. Before an update it rebuilds a costed
 * BOM document from the form and lets the document adjust the form, cancelling the update with a
 * translated message if that fails. After the update it passes the outcome to the document, writes
 * the document back to the form and sets the "Load" user data source to 1. Deletion follows the
 * same two-step pattern, gated by CanDelete. The form and document captured by a Before handler
 * are kept in fields and reused by the matching After handler, which unfreezes and releases the
 * form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials;
using SAPbouiCOM;
using System;
using IForm = SAPbouiCOM.IForm;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSavedReport
{
    [EnableEvent("DORBEFEN_CBMRep")]
    internal class CostedBillOfMaterialsSavedReportDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Built in OnFormDataUpdateBefore or OnFormDataDeleteBefore. The matching After handler
        /// reads it, so the Before call must come first.
        /// </summary>
        ICostedBillOfMaterials temporaryUdo;
        /// <summary>
        /// Frozen in a Before handler. It is unfrozen and released either there, when the action is
        /// cancelled, or in the matching After handler.
        /// </summary>
        Form temporaryForm;

        public override void OnFormDataUpdateBefore( ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                // Freezing stops repainting while the document reads from and writes to the form.
                // Each exit from the update pair ends with Freeze(false).
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument(documentType: ObjectTypes.CostedBillOfMaterials);
                temporaryUdo.LoadFromForm(temporaryForm, true);
                // When the document rejects the form contents, the form is unfrozen, the update is
                // cancelled with the document's error text, and the form is released here.
                if (!temporaryUdo.LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                    temporaryForm.ReleaseComObject();
                }
            }
            catch (Exception ex)
            {
                // Any exception follows the same path as a rejection: unfreeze, release, log, and
                // cancel the update.
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseComObject();
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }
        public override void OnFormDataUpdateAfter( ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The document learns whether the write succeeded before its data is pushed back
                // into the form.
                temporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                temporaryUdo.LoadToForm(temporaryForm);
                // UserDataSources.Item throws when "Load" does not exist. The catch then adds it
                // as a short number of size 5. Either way the form ends with "Load" set to "1".
                try
                {
                    var form_dataSource = temporaryForm.DataSources;
                    var udsDataSources = form_dataSource.UserDataSources;
                    var userDataSource = udsDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        // The COM wrappers are released in the reverse order of their acquisition.
                        userDataSource.ReleaseComObject();
                        udsDataSources.ReleaseComObject();
                        form_dataSource.ReleaseComObject();
                    }
                }
                catch
                {
                    var form_dataSource = temporaryForm.DataSources;
                    var udsDataSources = form_dataSource.UserDataSources;
                    try
                    {
                        var userDataSource = udsDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally { userDataSource.ReleaseComObject(); }
                    }
                    finally { udsDataSources.ReleaseComObject(); form_dataSource.ReleaseComObject(); }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // This runs even after an error, ending the freeze begun in
                // OnFormDataUpdateBefore.
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseComObject();
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument(documentType: ObjectTypes.CostedBillOfMaterials);
            // Records whether the delete is stopped. Only in that case is the form released here.
            // Otherwise it stays held for OnFormDataDeleteAfter.
            var cancelled = false;
            try
            {
                temporaryForm.Freeze(true);
                temporaryUdo.LoadFromForm(temporaryForm);
                // CanDelete alone decides whether the deletion may go ahead. A false result
                // cancels it with a translated message.
                if (!temporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                // Unlike the update pair, the delete pair does not keep the form frozen between
                // Before and After.
                temporaryForm.Freeze(false);
                if (cancelled)
                    temporaryForm.ReleaseComObject();
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterDelete receives the success flag of the deletion, using the document
                // captured in OnFormDataDeleteBefore.
                temporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseComObject();
            }
        }

        /// <summary>
        /// Uses a fresh local document rather than the fields. It reads the loaded form and lets
        /// the document adjust it, and the form is released on every path.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                ICostedBillOfMaterials bomUdo = UdoFactoryClass.CreateDocument(documentType: ObjectTypes.CostedBillOfMaterials);
                bomUdo.LoadFromForm(form);
                bomUdo.LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.ReleaseComObject();
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits the handler to this form type, the same string as in its EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CBMRep";
        }
    }
}
