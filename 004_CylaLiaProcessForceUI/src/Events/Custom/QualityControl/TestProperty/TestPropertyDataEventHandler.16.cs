/*
 * Handles the SAP Business One data events of the test property form, building a test property
 * document from the form for each event and cancelling the event with a translated message when it
 * fails. Add, delete and load each work within one callback. Update is split across two callbacks
 * that share the tempForm and tempUdo fields. The before callback freezes the form and keeps the
 * document, and the after callback writes it back, unfreezes the form and releases it. HandleEvent
 * restricts these handlers to forms of type DORBEFEN_TestPrp.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler() : base() { }
        /// <summary>
        /// Fills a new document from the form and lets LoadToFormBeforeAdd decide whether the add
        /// may proceed. A false result or any exception calls SetBubbleEvent(false, ...), which
        /// cancels the add with the translated error. The finally block unfreezes and releases the
        /// form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is created afresh on each call, so nothing from an earlier event
                // leaks into the check.
                ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs once the add has gone through, and empties the four user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource specloDS = form.DataSources;
            UserDataSources userDSs = specloDS.UserDataSources;
            UserDataSource TsGrCodDs = userDSs.Item("TsGrCodDs");
            UserDataSource TsGrNamDs = userDSs.Item("TsGrNamDs");
            UserDataSource TsGrRmkDs = userDSs.Item("TsGrRmkDs");
            UserDataSource TsPrUseDs = userDSs.Item("TsPrUseDs");
            // The data source objects are fetched before the try block. Only the clearing and the
            // release run under try and finally.
            try
            {
                form.Freeze(true);
                TsGrCodDs.ValueEx = "";
                TsGrNamDs.ValueEx = "";
                TsGrRmkDs.ValueEx = "";
                TsPrUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // The objects are released in the reverse order of fetching: each single data
                // source first, then the collections, then the form.
                Core.DI.Tools.Memory.ReleaseComObject(TsPrUseDs);
                Core.DI.Tools.Memory.ReleaseComObject(TsGrRmkDs);
                Core.DI.Tools.Memory.ReleaseComObject(TsGrNamDs);
                Core.DI.Tools.Memory.ReleaseComObject(TsGrCodDs);
                Core.DI.Tools.Memory.ReleaseComObject(userDSs);
                Core.DI.Tools.Memory.ReleaseComObject(specloDS);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and business object are kept in fields because OnFormDataUpdateAfter
                // reuses them. The form stays frozen here and is unfrozen in OnFormDataUpdateAfter
                // when the update goes ahead, so this method has no finally block.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // If the check fails, the update is cancelled and OnFormDataUpdateAfter is not
                // relied on. The form is unfrozen and released here instead.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The form is unfrozen and released only when a form reference is held.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore for the same
        /// update. LoadToForm writes the kept document back into the form. Errors are shown on the
        /// status bar instead of through SetBubbleEvent. The form is unfrozen on both the success
        /// and the error path, and it is released in finally.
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// The document built from the form decides through CanDelete whether the record may be
        /// deleted. A false result cancels the delete with the cannot-be-deleted message. Otherwise
        /// the four user data sources are emptied and the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    SAPbouiCOM.DataSource specloDS = form.DataSources;
                    UserDataSources userDSs = specloDS.UserDataSources;
                    UserDataSource TsGrCodDs = userDSs.Item("TsGrCodDs");
                    UserDataSource TsGrNamDs = userDSs.Item("TsGrNamDs");
                    UserDataSource TsGrRmkDs = userDSs.Item("TsGrRmkDs");
                    UserDataSource TsPrUseDs = userDSs.Item("TsPrUseDs");
                    // The inner finally releases the data source objects fetched in this branch.
                    // The outer finally still unfreezes and releases the form.
                    try
                    {
                        TsGrCodDs.ValueEx = "";
                        TsGrNamDs.ValueEx = "";
                        TsGrRmkDs.ValueEx = "";
                        TsPrUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(TsPrUseDs);
                        Core.DI.Tools.Memory.ReleaseComObject(TsGrRmkDs);
                        Core.DI.Tools.Memory.ReleaseComObject(TsGrNamDs);
                        Core.DI.Tools.Memory.ReleaseComObject(TsGrCodDs);
                        Core.DI.Tools.Memory.ReleaseComObject(userDSs);
                        Core.DI.Tools.Memory.ReleaseComObject(specloDS);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from building, checking or clearing cancels the delete and records
                // the error.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Once a record is loaded, the document reads the form and LoadToFormAfterLoad writes its
        /// results back into it. Errors only go to the status bar and the error register, because
        /// the load has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode is left as it is. Any other mode is set to OK mode after the
                // write-back.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_TestPrp are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive string comparison, so any other form type returns
            // false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
