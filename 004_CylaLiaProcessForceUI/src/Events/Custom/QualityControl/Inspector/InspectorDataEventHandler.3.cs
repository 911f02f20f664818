/*
 * Handles SAP Business One form data events for the "DORBEFEN_Inspector" form type. Each add,
 * update, delete and load goes through an Inspector document built by UdoFactoryClass and filled
 * from the current form. Before-events run the document's checks and, on rejection or exception,
 * call SetBubbleEvent with false and a translated message. After-events push document state back
 * to the form or blank helper user data sources. Update is split across two calls that share the
 * tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    using System;

    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;

    [EnableEvent("DORBEFEN_Inspector")]
    internal partial class InspectorDataEventHandler : ApplicationDataEvent
    {
        public InspectorDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while the document reads its values and runs the pre-add logic.
        /// The finally block unfreezes and releases the form whether or not that work threw.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspector udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result means the document rejected the add, and its ErrorDescription is
                // placed into the translated add-error message.
                if ((udo as UIUDOBean).LoadToFormBeforeAdd(form) == false)
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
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
        /// After an add, the seven user data sources below are set to empty strings so they start
        /// blank. A failure here is only shown on the status bar, because the add has already
        /// happened.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            try
            {
                uds.Item("InEmpFrDs").ValueEx = "";
                uds.Item("InEmpScDs").ValueEx = "";
                uds.Item("InEmpLsDs").ValueEx = "";
                uds.Item("InGrCodDs").ValueEx = "";
                uds.Item("InGrNamDs").ValueEx = "";
                uds.Item("InGrRmkDs").ValueEx = "";
                uds.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // References are released in reverse order of how they were obtained: user data
                // sources, then data sources, then the form.
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The form and document are kept in fields instead of locals so OnFormDataUpdateAfter can
        /// reuse the same document to write its state back. Unlike add, delete and load, this
        /// method does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // On rejection only tempForm is released and nulled; tempUdo keeps the rejected
                // document until the next update replaces it.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check skips a second release when the rejection branch has already
                // released and nulled the form before the exception.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Uses the document and form stored by OnFormDataUpdateBefore. The form is unfrozen on
        /// both the success and the error path. The finally block releases and nulls tempForm so
        /// the next update starts from a fresh reference.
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
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspector udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // The early return still runs the outer finally, so the form is unfrozen and
                // released even when deletion is refused.
                if (udo.CanDelete().Equals(false))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                var ds = form.DataSources;
                var uds = ds.UserDataSources;
                // The empty catch ignores errors while blanking the data sources, so they cannot
                // turn an allowed delete into a reported delete error.
                try
                {
                    uds.Item("InEmpFrDs").ValueEx = "";
                    uds.Item("InEmpScDs").ValueEx = "";
                    uds.Item("InEmpLsDs").ValueEx = "";
                    uds.Item("InGrCodDs").ValueEx = "";
                    uds.Item("InGrNamDs").ValueEx = "";
                    uds.Item("InGrRmkDs").ValueEx = "";
                    uds.Item("InWhsCdDs").ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspector udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Forms in view mode keep that mode; any other mode becomes OK mode after loading.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx equals "DORBEFEN_Inspector" exactly are
            // taken by this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
