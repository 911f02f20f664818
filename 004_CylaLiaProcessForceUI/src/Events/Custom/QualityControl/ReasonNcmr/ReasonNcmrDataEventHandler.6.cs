/*
 * Checks and refreshes a reason form's data as its records are added, updated, deleted and loaded.
 * Each handler creates a reason document through the UDO factory, copies the form into it with
 * LoadFromForm, then calls a method for that stage. A false result or an exception cancels the
 * action through SetBubbleEvent with a translated message. Add, delete and load each finish within
 * one call, but update spans two calls that share the tempForm and tempUdo fields, set before and
 * consumed after. HandleEvent limits all of this to one form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
    using CylaLia.ProcessForce.API.UI;
    using System;

    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form stays frozen while the document checks it, and the finally block unfreezes and
        /// releases the form on every path, including a refused add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = (IReasonNcmr)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OReasonNcmr);
                var uiudoBean = (udo as UIUDOBean);

                // The document has to be filled from the form before LoadToFormBeforeAdd can check
                // it; when that call returns false, the document's ErrorDescription becomes the
                // text of the refusal.
                uiudoBean.LoadFromForm(form, true);

                if (!uiudoBean.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the add just as a failed check does, and it is also passed
                // to the error handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs once the add has gone through and sets the four user data sources to empty strings.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // These COM objects are fetched before the try block so that its finally block can
            // release each of them. They are released in the reverse order of fetching, with the
            // form last.
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var rnGrCodDs = userDataSources.Item("RnGrCodDs");
            var rnGrNamDs = userDataSources.Item("RnGrNamDs");
            var rnGrRmkDs = userDataSources.Item("RnGrRmkDs");
            var rnUseDs = userDataSources.Item("RnUseDs");

            try
            {
                form.Freeze(true);

                rnGrCodDs.ValueEx = "";
                rnGrNamDs.ValueEx = "";
                rnGrRmkDs.ValueEx = "";
                rnUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(rnUseDs);
                Core.DI.Tools.Memory.ReleaseComObject(rnGrRmkDs);
                Core.DI.Tools.Memory.ReleaseComObject(rnGrNamDs);
                Core.DI.Tools.Memory.ReleaseComObject(rnGrCodDs);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler neither freezes the form nor releases it here unless
        /// the update is refused; tempForm stays held for the after-update handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // The document is kept in tempUdo so that OnFormDataUpdateAfter can write it back
                // without rebuilding it from the form.
                tempUdo = (IReasonNcmr)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if
            (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // When the update is refused, the held form is released at once and tempForm
                    // is cleared, so the reference does not outlive the refused update.
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (tempForm != null)
                {
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one never freezes the form, yet it unfreezes it on both
        /// paths, and it releases the form object held since the before-update handler.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // LoadToForm writes the document kept since the before-update step back to the form,
            // so it depends on OnFormDataUpdateBefore having set both tempUdo and tempForm.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Here an error goes only to the status bar and the error handler; nothing is
                // cancelled at this stage.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Setting tempForm to null after the release keeps a later update from reaching a
                // form object that has already been released.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = (IReasonNcmr)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OReasonNcmr);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // CanDelete decides using the document filled from the form. A false result
                // cancels the delete with a fixed message and leaves the user data sources as they
                // were.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These objects are fetched only when the delete is allowed. The inner finally
                    // releases them even if setting a value throws, and the outer catch then
                    // cancels the delete.
                    var dataSource = form.DataSources;
                    var userDataSources = dataSource.UserDataSources;
                    var rnGrCodDs = userDataSources.Item("RnGrCodDs");
                    var rnGrNamDs = userDataSources.Item("RnGrNamDs");
                    var rnGrRmkDs = userDataSources.Item("RnGrRmkDs");
                    var rnUseDs = userDataSources.Item("RnUseDs");

                    try
                    {
                        rnGrCodDs.ValueEx = "";
                        rnGrNamDs.ValueEx = "";
                        rnGrRmkDs.ValueEx = "";
                        rnUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(rnUseDs);
                        Core.DI.Tools.Memory.ReleaseComObject(rnGrRmkDs);
                        Core.DI.Tools.Memory.ReleaseComObject(rnGrNamDs);
                        Core.DI.Tools.Memory.ReleaseComObject(rnGrCodDs);
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Fills the document from the record just shown and lets LoadToFormAfterLoad refresh the
        /// form from it. Errors are reported to the status bar and the error handler without any
        /// call to SetBubbleEvent.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (IReasonNcmr)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OReasonNcmr);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // After the refresh, a form in any mode except view mode is switched to OK mode. A
                // form in view mode keeps its mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler only acts on forms whose type is exactly "DORBEFEN_ReasonNcmr", the same
            // name given to EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }
    }
}
