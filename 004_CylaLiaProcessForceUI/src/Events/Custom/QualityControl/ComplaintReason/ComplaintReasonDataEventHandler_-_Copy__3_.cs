/*
 * Runs complaint reason business logic around data actions on DORBEFEN_ComplaintRsn forms. Each
 * handler builds a complaint reason UDO through UdoFactoryClass and fills it from the form with
 * LoadFromForm, then lets it validate or write back to the form. A false result or an exception
 * cancels the action through SetBubbleEvent with a translated message. Update is split in two:
 * OnFormDataUpdateBefore keeps the form and UDO in tempForm and tempUdo, and OnFormDataUpdateAfter
 * reuses and releases them, so those calls must come in pairs.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    using System;

    using SAPbouiCOM;

    using CylaLia.Core;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Translations;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.API.UI.Forms;
    using CylaLia.Core.UI.Controls.Formatting;
    using CylaLia.ProcessForce.UI.Events.UI.Controls.Formatting;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ComplaintRsn")]
    internal partial class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {
        public ComplaintReasonDataEventHandler()
        {
        }
        /// <summary>
        /// Validates a new record before it is added; if LoadToFormBeforeAdd returns false, the add
        /// is cancelled with the UDO's ErrorDescription. The form stays frozen during the work and
        /// is unfrozen and released in finally, even on an exception, which also cancels the add
        /// and is logged.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                               
                IComplaintReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocQCComplaintRsn);

                (udo as UIUDOBean).LoadFromForm(form, true);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
             }

        }
        /// <summary>
        /// After a successful add, re-enables the CustCbx, SuppCbx and IntCbx combo boxes and
        /// empties the CrsGNmDs and CrsGTCDs user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // All nine COM objects fetched here are released in the finally block in reverse order
            // of acquisition, ending with the form.
            Items items = form.Items;
            Item CustCbxItem = items.Item("CustCbx");
            Item SuppCbxItem = items.Item("SuppCbx");
            Item IntCbx = items.Item("IntCbx");
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource CrsGNmDsBinding = userDataSources.Item("CrsGNmDs");
            UserDataSource CrsGTCDsBinding = userDataSources.Item("CrsGTCDs");
            try
            {
                form.Freeze(true);
                CustCbxItem.Enabled = true;
                SuppCbxItem.Enabled = true;
                IntCbx.Enabled = true;
                CrsGNmDsBinding.ValueEx = "";
                CrsGTCDsBinding.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(CrsGTCDsBinding);
                Memory.ReleaseComObject(CrsGNmDsBinding);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(IntCbx);
                Memory.ReleaseComObject(SuppCbxItem);
                Memory.ReleaseComObject(CustCbxItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);

            }


        }

        /// <summary>
        /// First half of an update: checks the edited record with LoadToFormBeforeUpdate. The form
        /// and UDO stay in tempForm and tempUdo for OnFormDataUpdateAfter; the form is released
        /// here only when the update is cancelled, either by a false result or by an exception.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocQCComplaintRsn);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Second half of an update: writes the UDO captured before the update back onto the saved
        /// form, then unfreezes it. Errors go to the status bar rather than cancelling, since the
        /// update has already run; tempForm is released in finally either way.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }
  
        /// <summary>
        /// Blocks deletion when the UDO's CanDelete returns false; otherwise it empties the
        /// CrsGNmDs and CrsGTCDs user data sources before the delete goes ahead. The early return
        /// still passes through the outer finally, so the form is unfrozen and released on every
        /// path.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
               
                IComplaintReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocQCComplaintRsn);
                (udo as UIUDOBean).LoadFromForm(form, true);
                
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));//Data cannot be deleted 
                    return;
                }
                // These data sources get their own inner try/finally, so they are released even if
                // clearing a value throws; the outer catch then cancels the delete.
                DataSource dataSources = form.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource CrsGNmDsBinding = userDataSources.Item("CrsGNmDs");
                UserDataSource CrsGTCDsBinding = userDataSources.Item("CrsGTCDs");
                try
                {
                    CrsGNmDsBinding.ValueEx = "";
                    CrsGTCDsBinding.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(CrsGTCDsBinding);
                    Memory.ReleaseComObject(CrsGNmDsBinding);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);

            }

        }
        
        /// <summary>
        /// After a record loads, lets the UDO adjust the form through LoadToFormAfterLoad. Load
        /// errors are only shown on the status bar and logged, because there is no action left to
        /// cancel.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
          try
            {
                form.Freeze(true);
                
                IComplaintReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocQCComplaintRsn);

                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // Any mode except view is forced to OK, so the values written by
                // LoadToFormAfterLoad are not treated as unsaved edits; view mode is left as it
                // is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);

            }
        }

        /// <summary>
        /// Limits every handler in this class to forms whose FormTypeEx is DORBEFEN_ComplaintRsn.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
