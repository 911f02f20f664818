/*
 * Handles the data events of one form type: before add, update or delete it builds a new test
 * property object from the form's current values, and the object's checks decide whether the
 * action goes ahead; on refusal or an exception the event is cancelled with a translated message
 * and the error is registered. After an add, and before a delete is allowed, four user data
 * sources are cleared. After a load, the object writes its values back and the form mode is reset.
 * Update-before and update-after share the tempForm and tempUdo fields, so they must run as a
 * pair. The other handlers each freeze the form while they work, then unfreeze it and release
 * their COM references in finally.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestGroups;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public TestPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Builds the object and fills it from the form, then lets LoadToFormBeforeAdd decide; a
        /// false result cancels the add and shows the object's ErrorDescription.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while it is read; the finally block
                // unfreezes it on every path, exceptions included.
                form.Freeze(true);
                ITestProperty udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFTestProperty);

                (udoObject as UIUDOBean).LoadFromForm(form,true);

                if (!(udoObject as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // Passing false through SetBubbleEvent is what stops the add; when validation
                    // succeeds, nothing is set and the add proceeds.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udoObject.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // The message text is used both in the cancellation text and in the registered
                // error, so the user and the log see the same cause.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Resets the group-related user data sources once a record has been added, so the next
        /// entry starts with empty values in those four fields.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var datasources = form.DataSources;
            var userDataSources = datasources.UserDataSources;

            // These four names must match user data sources defined on the form; the same four are
            // cleared again before a delete.
            UserDataSource TsGrCodDs = userDataSources.Item("TsGrCodDs");
            UserDataSource TsGrNamDs = userDataSources.Item("TsGrNamDs");
            UserDataSource TsGrRmkDs = userDataSources.Item("TsGrRmkDs");
            UserDataSource TsPrUseDs = userDataSources.Item("TsPrUseDs");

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
                // References are released in the reverse of the order they were taken: the four
                // sources first, then their collections, then the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TsPrUseDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TsGrRmkDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TsGrNamDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TsGrCodDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and business object are kept in fields so the matching update-after
                // event can reuse them; the form is left frozen here and unfrozen in
                // OnFormDataUpdateAfter, unless the update is cancelled here, so the two handlers must stay paired.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                // Assigning through this alias sets the instance field tempUdo, which
                // OnFormDataUpdateAfter later reads.
                TestPropertyDataEventHandler tempEven = this;

                tempEven.tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFTestProperty);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm,true);

                // A false result unfreezes at once, because no update-after event is expected for
                // a cancelled update.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // The null-conditional keeps this catch from throwing again when the field holds
                // no form.
                tempForm?.Freeze(false);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Relies on the fields set by OnFormDataUpdateBefore for the same update; this is
            // where that handler's freeze is released.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Here the error only goes to the status bar, because the update has already been
                // saved and nothing is left to cancel.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Fills an object from the form and asks CanDelete; if deletion is refused the event is
        /// cancelled, otherwise the four user data sources are cleared and the delete goes on.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFTestProperty);
                (udoObject as UIUDOBean).LoadFromForm(form,true);

                if (!udoObject.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // This early return still passes through the outer finally, so the form is
                    // unfrozen and released.
                    return;
                }

                var datasources = form.DataSources;
                var userDataSources = datasources.UserDataSources;

                UserDataSource TsGrCodDs = userDataSources.Item("TsGrCodDs");
                UserDataSource TsGrNamDs = userDataSources.Item("TsGrNamDs");
                UserDataSource TsGrRmkDs = userDataSources.Item("TsGrRmkDs");
                UserDataSource TsPrUseDs = userDataSources.Item("TsPrUseDs");

                // This inner finally releases the data source references even if clearing fails;
                // the outer catch then cancels the delete.
                try
                {
                    TsGrCodDs.ValueEx = "";
                    TsGrNamDs.ValueEx = "";
                    TsGrRmkDs.ValueEx = "";
                    TsPrUseDs.ValueEx = "";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TsPrUseDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TsGrRmkDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TsGrNamDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TsGrCodDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the object is filled from the form and then writes its own values
        /// back with LoadToFormAfterLoad.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                ITestProperty udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFTestProperty);

                (udoObject as UIUDOBean).LoadFromForm(form,true);

                (udoObject as UIUDOBean).LoadToFormAfterLoad(form);

                // Values written back are meant to leave the record looking unchanged, so the form
                // is set to OK mode; view mode is kept as it is so a read-only form stays
                // read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load cannot be cancelled here, so failures only reach the status bar and the
                // error register.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only when the form type string matches exactly (the comparison is
        /// case-sensitive), which limits these handlers to that single form type.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
