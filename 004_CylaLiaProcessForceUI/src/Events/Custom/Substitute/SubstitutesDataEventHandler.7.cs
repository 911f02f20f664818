/*
 * Checks and mirrors add, update, delete and load actions on the DORBEFEN_Substitute form through
 * a Substitute UDO built by UdoFactoryClass. Each Before handler creates a UDO, fills it from the
 * form, and cancels the action with a translated message when the UDO's check fails or an
 * exception is thrown. The UDO is kept in temporaryUdo so that the matching After handler can pass
 * ActionSuccess to it. For update and delete, the form is also kept in temporaryForm, so each
 * Before call has to run before its After call.
 */
using System;
using CylaLia.Core.Application;
using CylaLia.Core.Callbacks;
using CylaLia.Core.Callbacks.Args;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Services;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Collections;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Search.Fields;
using CylaLia.ProcessForce.API.Documents.Inventory.CommonBase;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.BillsOfMaterials;
using CylaLia.ProcessForce.BusinessLogic.Search;
using CylaLia.ProcessForce.BusinessLogic;
using CylaLia.ProcessForce.Database;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using Error = CylaLia.Core.UI.Tools.Error;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.BusinessLogic.Bases;
using CylaLia.ProcessForce.BusinessLogic.BillsOfMaterials.Search;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;


namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is released in the finally block on every path, because OnFormDataAddAfter
            // reads the form again from its own businessObjectInfo.
            SAPbouiCOM.Form substituteForm = businessObjectInfo.CurrentForm;
            try
            {
                substituteForm.Freeze(true);
                // The new UDO is kept in the field so that OnFormDataAddAfter can call AfterAdd on
                // the same object that passed the check.
                temporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                ((temporaryUdo as UIUDOBean)).LoadFromForm(substituteForm, true);
                // A false result cancels the add, and the UDO's ErrorDescription is put into the
                // translated message.
                if (!((temporaryUdo as UIUDOBean)).LoadToFormBeforeAdd(substituteForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a record is never added when loading or
                // checking fails.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ex.Message));
            }
            finally { substituteForm.Freeze(false); Memory.ReleaseComObject(substituteForm); }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is not unfrozen here, because OnFormDataAddBefore already lifted the freeze
            // in its finally block.
            SAPbouiCOM.Form substituteForm = businessObjectInfo.CurrentForm;
            try
            {
                // AfterAdd has its own try block, so a failure in it is only shown on the status
                // bar and the ItemName field is still cleared.
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex) {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
                }
                try
                {
                    // ItemName is emptied after the add, and any failure while clearing it is
                    // ignored.
                    substituteForm.DataSources.UserDataSources.Item("ItemName").ValueEx = "";
                }
                catch { }
            }
            finally { Memory.ReleaseComObject(substituteForm); }
        }
        /// <summary>
        /// The form is kept in a field rather than released here, because OnFormDataUpdateAfter
        /// reloads it, unfreezes it and releases it. The freeze is lifted and the form released
        /// here only when the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                ((temporaryUdo as UIUDOBean)).LoadFromForm(temporaryForm, true);
                // BOM configurations are moved from the form into the UDO before the check, so
                // LoadToFormBeforeUpdate sees them.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                if (!((temporaryUdo as UIUDOBean)).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // The form is unfrozen and released on any exception, because this method has no
                // finally block to do it.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }

        /// <summary>
        /// temporaryUdo and temporaryForm come from the most recent OnFormDataUpdateBefore call, so
        /// this method depends on that call having run first.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((temporaryUdo as UIUDOBean)).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((temporaryUdo as UIUDOBean)).LoadToForm(temporaryForm);
                // Load is set to "2" after the UDO is written back to the form. If looking up the
                // data source throws, it is created as a short number of size 5 and then set.
                try { temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "2"; }
                catch
                {
                    temporaryForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5).ValueEx = "2";
                }
            }
            catch (Exception ex)
            {
                // Errors here are only registered and shown, because the update has already been
                // carried out and cannot be cancelled.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally { temporaryForm.Freeze(false); Memory.ReleaseComObject(temporaryForm); }
        }
        /// <summary>
        /// The form and UDO are stored in fields because OnFormDataDeleteAfter calls AfterDelete on
        /// this UDO and releases this form. Here the freeze is undone, and the form is released
        /// only when the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The UDO is created before the try block, so the field is set even when freezing or
            // loading fails.
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
            bool cancelled = false;
            try
            {
                temporaryForm.Freeze(true);
                ((temporaryUdo as UIUDOBean)).LoadFromForm(temporaryForm);
                // A false result from CanDelete cancels the delete. The return still runs the
                // finally block, which unfreezes the form and releases it.
                if (!temporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                    return;
                }
                // Failures while clearing BOM configurations are ignored, so they never block the
                // delete.
                try { SubstituteDataManager.ClearBomConfigurations(temporaryForm); }
                catch { }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                cancelled = true;
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally { temporaryForm.Freeze(false); if (cancelled) Memory.ReleaseComObject(temporaryForm); };
        }
        /// <summary>
        /// The freeze is lifted again here, even though OnFormDataDeleteBefore already lifted it.
        /// temporaryForm is then released.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((temporaryUdo as UIUDOBean)).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Like the other After handlers, this one reports errors on the status bar and
                // does not change the outcome of the delete.
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally { temporaryForm.Freeze(false); Memory.ReleaseComObject(temporaryForm); }

        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form substituteForm = businessObjectInfo.CurrentForm;
            try
            {
                // A local UDO is used here, so loading a record does not overwrite temporaryUdo
                // while an add, update or delete is waiting for its After call.
                ISubstitute analyzerUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                ((analyzerUdo as UIUDOBean)).LoadFromForm(substituteForm);
                ((analyzerUdo as UIUDOBean)).LoadToFormAfterLoad(substituteForm);
                // BOM configurations on the form are cleared after every load, once the UDO has
                // written its values to the form.
                SubstituteDataManager.ClearBomConfigurations(substituteForm);
            }
            catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally { Memory.ReleaseComObject(substituteForm); }
        }
        /// <summary>
        /// Only forms of type DORBEFEN_Substitute are passed to this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so a form type that differs only in
            // letter case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
