/*
 * Handles SAP Business One data events for the complaint reason form. Before add, update and
 * delete, each handler builds a complaint reason UDO through UdoFactoryClass, fills it from the
 * form and lets it check or adjust the form. When that fails, SetBubbleEvent(false, ...) is called
 * with a translated message. An update spans two handlers that share the tempForm and tempUdo
 * fields: OnFormDataUpdateBefore fills them and OnFormDataUpdateAfter writes the UDO back to the
 * form and releases it. The other handlers freeze the form while they work and release the COM
 * objects they fetched in finally blocks; HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ObjectManagementSystem;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    partial class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {
        public ComplaintReasonDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form into a fresh UDO, then LoadToFormBeforeAdd decides whether the add may go
        /// on; a false result stops the add and shows the UDO's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back redraws while the UDO writes to the form; the finally block
                // unfreezes and releases the form on every path, including exceptions.
                form.Freeze(true);
                var udo = (IComplaintReason)UdoFactoryClass.CreateDocument(Constants.ComplaintReason.UDO.SimpleName);
                udo.LoadFromForm(form);
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also stops the add, with the exception message in place of
                // ErrorDescription, and is then logged through ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, re-enables the customer, supplier and internal combos and sets
        /// the CrsGNmDs and CrsGTCDs user data sources to empty strings.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            var items = form.Items;
            var customerCombo = items.Item("CustCbx");
            var supplierCombo = items.Item("SuppCbx");
            var internalCombo = items.Item("IntCbx");
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var crsGNmDs = userDataSources.Item("CrsGNmDs");
            var crsGTcDs = userDataSources.Item("CrsGTCDs");

            // There is no catch here, so an exception from these setters runs the finally block
            // and then leaves this handler.
            try
            {
                form.Freeze(true);
                customerCombo.Enabled = true;
                supplierCombo.Enabled = true;
                internalCombo.Enabled = true;
                crsGNmDs.ValueEx = "";
                crsGTcDs.ValueEx = "";
            }
            finally
            {
                // COM objects are released in reverse order of acquisition, with the form released
                // last.
                form.Freeze(false);
                Memory.ReleaseComObject(crsGTcDs);
                Memory.ReleaseComObject(crsGNmDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(internalCombo);
                Memory.ReleaseComObject(supplierCombo);
                Memory.ReleaseComObject(customerCombo);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// On success tempForm is left unreleased, because OnFormDataUpdateAfter still uses it and
        /// releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Held in a field rather than a local so OnFormDataUpdateAfter can reload the same
                // UDO back into the same form; the form is released here only when the update is
                // cancelled, as that handler then does not run.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IComplaintReason)UdoFactoryClass.CreateDocument(Constants.ComplaintReason.UDO.SimpleName);
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Writes the UDO captured before the update back into the same form, then unfreezes the
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // Errors here go only to the status bar and the error log; SetBubbleEvent is not
                // used in this handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releases tempForm on both success and failure, which ends the hold that
                // OnFormDataUpdateBefore started.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Deletion goes ahead only if the UDO built from the form reports CanDelete; otherwise the
        /// delete is stopped with a translated message and the form is left as it is.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (IComplaintReason)UdoFactoryClass.CreateDocument(Constants.ComplaintReason.UDO.SimpleName);
                udo.LoadFromForm(form);
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    // When the delete is allowed, the same two user data sources that are reset
                    // after an add are set to empty strings before the delete continues.
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var toWarehouseNM = userDataSources.Item("CrsGNmDs");
                    var toWarehouseTC = userDataSources.Item("CrsGTCDs");
                    // The inner finally releases the four data source objects even if a ValueEx
                    // assignment throws; the outer catch then stops the delete.
                    try
                    {
                        toWarehouseNM.ValueEx = "";
                        toWarehouseTC.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(toWarehouseTC);
                        Memory.ReleaseComObject(toWarehouseNM);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, a fresh UDO is filled from the form and LoadToFormAfterLoad writes
        /// its values back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (IComplaintReason)UdoFactoryClass.CreateDocument(Constants.ComplaintReason.UDO.SimpleName);
                udo.LoadFromForm(form);
                udo.LoadToFormAfterLoad(form);
                // Forces OK mode after that write unless the form is in view mode, which is left
                // unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // Load failures are shown on the status bar and logged; nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Restricts this handler to forms whose FormTypeEx is exactly "DORBEFEN_ComplaintRsn", the
        /// same ID given in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
