/*
 * Handles the data events (add, update, delete and load) of the form whose type is
 * "DORBEFEN_InsNcmr". Each handler reads the current form into a fresh IInspectorNcmr document
 * from UdoFactoryClass, then asks that document to validate or write values back to the form. A
 * "before" handler cancels the action by calling SetBubbleEvent(false, message); "after" handlers
 * can only report errors on the status bar. Updates are split across two calls that share the
 * tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for
 * the same update.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    partial class InspectorNcmrDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectorNcmrDataEventHandler() : base() { }

        /// <summary>
        /// Freezes the form, loads a document from it and lets LoadToFormBeforeAdd decide; a false
        /// result cancels the add, with the document's ErrorDescription placed into the translated
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr udo = ((IInspectorNcmr)UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.Inspector));
                udo.LoadFromForm(form);
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, so a failed check never lets the record
                // through.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on every path, so the form is always unfrozen and its COM reference
                // released even when the add was cancelled.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after the add has gone through, so nothing is cancelled here: it blanks seven user
        /// data sources, and any failure is only shown on the status bar and registered.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDS = dataSource.UserDataSources;
            try
            {
                userDS.Item("InEmpFrDs").ValueEx = "";
                userDS.Item("InEmpScDs").ValueEx = "";
                userDS.Item("InEmpLsDs").ValueEx = "";
                userDS.Item("InGrCodDs").ValueEx = "";
                userDS.Item("InGrNamDs").ValueEx = "";
                userDS.Item("InGrRmkDs").ValueEx = "";
                userDS.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // References are released in the reverse order they were taken: userDS, then
                // dataSource, then form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The document's LoadToFormBeforeUpdate decides whether the update goes ahead; a false
        /// result or an exception cancels it with a translated update error.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields so OnFormDataUpdateAfter can reuse
                // them; the form is not frozen here, nor released unless the update is refused, so
                // the after-update handler owns releasing the freeze.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = ((IInspectorNcmr)UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.Inspector));
                tempUdo.LoadFromForm(tempForm);

                // On refusal the form is released and the field is cleared here, because no
                // matching after-update call is relied on to do it.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // The check avoids releasing a null reference when the exception happened before
                // tempForm held a form.
                if (tempForm != null)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Reuses the form and document kept by OnFormDataUpdateBefore, writes the document back
        /// with LoadToForm and unfreezes the form on both the success and error paths. tempUdo is
        /// not cleared and stays until the next before-update call overwrites it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Clearing tempForm after release keeps a stale COM reference from being used by a
                // later update.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Asks the loaded document whether it CanDelete; if it cannot, the delete is cancelled
        /// with a message that has no extra argument. Otherwise the same seven user data sources
        /// are blanked before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr udo = ((IInspectorNcmr)UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.Inspector));
                udo.LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDS = dataSource.UserDataSources;
                    // The empty catch means a failure while blanking these fields neither cancels
                    // the delete nor gets reported.
                    try
                    {
                        userDS.Item("InEmpFrDs").ValueEx = "";
                        userDS.Item("InEmpScDs").ValueEx = "";
                        userDS.Item("InEmpLsDs").ValueEx = "";
                        userDS.Item("InGrCodDs").ValueEx = "";
                        userDS.Item("InGrNamDs").ValueEx = "";
                        userDS.Item("InGrRmkDs").ValueEx = "";
                        userDS.Item("InWhsCdDs").ValueEx = "";

                    }
                    catch { }
                    finally {
                        // Only the data source objects are released here; the form itself is
                        // released by the outer finally.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }               
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, LoadToFormAfterLoad writes derived values onto the form while it
        /// is frozen. Errors are only shown on the status bar.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr udo = ((IInspectorNcmr)UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.Inspector));
                udo.LoadFromForm(form);
                udo.LoadToFormAfterLoad(form);
                // Forcing OK mode means the values just written leave the form in OK mode rather
                // than whatever mode those writes caused; a form in view mode is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Uses an exact, case-sensitive match, so "DORBEFEN_InsNcmr" returns true while
        /// "dorbefen_insncmr" or any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
