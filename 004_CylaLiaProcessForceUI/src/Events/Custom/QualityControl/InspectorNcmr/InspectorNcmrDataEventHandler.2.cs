/*
 * Handles the data events of forms whose type is DORBEFEN_InsNcmr, the only type HandleEvent
 * accepts. Each handler gets an inspector document from the factory and fills it from the form. It
 * then runs one of the document's form hooks (before add, before update, after update, after
 * load), or checks CanDelete before a delete. A failing before-handler calls SetBubbleEvent(false,
 * ...) with a translated message so the action does not go ahead. The update pair shares the
 * tempForm and tempUdo fields: OnFormDataUpdateBefore fills them, and OnFormDataUpdateAfter uses,
 * unfreezes and releases the form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Records;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    internal partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form while the document works on it, then asks the document whether the add
        /// may go on. A false result from LoadToFormBeforeAdd cancels the add and shows the
        /// document's ErrorDescription.
        /// </summary>
        [LogNonTaggable]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr udoInspectorNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (udoInspectorNcmr as UIUDOBean).LoadFromForm(form, true);

                if (!(udoInspectorNcmr as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udoInspectorNcmr).ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add; it is shown in the translated message and
                // registered with the exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on every path, including a cancelled add, so the form does not stay frozen
                // and its COM reference is released.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs once the add has gone through and sets the seven user data sources below to empty
        /// strings.
        /// </summary>
        [LogNonTaggable]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            SAPbouiCOM.DataSource datasource = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            form = businessObjectInfo.CurrentForm;
            datasource = form.DataSources;
            userDataSources = datasource.UserDataSources;
            try
            {
                userDataSources.Item("InEmpFrDs").ValueEx = "";
                userDataSources.Item("InEmpScDs").ValueEx = "";
                userDataSources.Item("InEmpLsDs").ValueEx = "";
                userDataSources.Item("InGrCodDs").ValueEx = "";
                userDataSources.Item("InGrNamDs").ValueEx = "";
                userDataSources.Item("InGrRmkDs").ValueEx = "";
                userDataSources.Item("InWhsCdDs").ValueEx = "";
            }
            catch (System.Exception ex)
            {
                // The add has already happened, so a failure here cancels nothing; it is only
                // shown on the status bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Released in the reverse order they were obtained: user data sources, then the
                // data source collection, then the form.
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(datasource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike the other handlers, keeps the form and document in the tempForm and tempUdo
        /// fields instead of locals. OnFormDataUpdateAfter writes this same document back to this
        /// same form. On success the form is not released here; the after-handler releases it.
        /// </summary>
        [LogNonTaggable]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    // The update is cancelled, so the form is released and tempForm cleared at
                    // once rather than left for the after-handler.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // tempForm can still be null here if reading CurrentForm itself threw.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempForm and tempUdo for this update. The
        /// finally block releases the form and nulls the field, so the next update starts from
        /// fresh state.
        /// </summary>
        [LogNonTaggable]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing is repeated in the catch because the finally block only releases the
                // form; removing either call can leave the form frozen on that path.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);

                // The update has already happened, so errors are only shown and registered, not
                // used to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Refuses the delete when the document's CanDelete returns false. Otherwise it clears the
        /// same seven user data sources that are cleared after an add, and the delete proceeds.
        /// </summary>
        [LogNonTaggable]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr udoInspectorNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (udoInspectorNcmr as UIUDOBean).LoadFromForm(form, true);

                if (!((IUDOBean)udoInspectorNcmr).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning inside the try still runs the outer finally, which unfreezes and
                    // releases the form.
                    return;
                }

                SAPbouiCOM.DataSource datasource;
                SAPbouiCOM.UserDataSources userDataSources;
                datasource = form.DataSources;
                userDataSources = datasource.UserDataSources;
                // Errors while clearing are swallowed so they cannot cancel the delete; the inner
                // finally still releases both data source objects.
                try
                {
                    userDataSources.Item("InEmpFrDs").ValueEx = "";
                    userDataSources.Item("InEmpScDs").ValueEx = "";
                    userDataSources.Item("InEmpLsDs").ValueEx = "";
                    userDataSources.Item("InGrCodDs").ValueEx = "";
                    userDataSources.Item("InGrNamDs").ValueEx = "";
                    userDataSources.Item("InGrRmkDs").ValueEx = "";
                    userDataSources.Item("InWhsCdDs").ValueEx = "";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(datasource);
                }
            }
            catch (System.Exception ex)
            {
                // Any other exception, such as one from the factory or from LoadFromForm, cancels
                // the delete.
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
        /// After a record is loaded, builds the document from the form and lets LoadToFormAfterLoad
        /// write its values back.
        /// </summary>
        [LogNonTaggable]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr udoInspectorNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (udoInspectorNcmr as UIUDOBean).LoadFromForm(form, true);

                (udoInspectorNcmr as UIUDOBean).LoadToFormAfterLoad(form);

                // Sets the form to OK mode after the document writes to it, unless it is in view
                // mode, which is left unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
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
        /// Filters by form type: for example, an event from any form whose FormTypeEx differs
        /// returns false and is not handled here.
        /// </summary>
        [LogNonTaggable]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
