/*
 * Checks and fills the inspector NCMR form around each SAP Business One data event, refusing the
 * add, update or delete when the document object rejects the form's contents. Each handler asks
 * the factory for a fresh document, loads it from the current form, and then runs the matching
 * form preparation step. Add and delete also blank seven user data sources. Update is split across
 * two events: the before step keeps the form and document in instance fields and the after step
 * reads them back. Every path releases its COM objects in a finally block or on refusal.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        public InspectorNcmrDataEventHandler():base()
        {
            
        }

        /// <summary>
        /// The whole form is frozen while the document reads and rewrites it, and the finally
        /// unfreezes and releases it even when the add is refused or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The empty first argument and the object type are all the factory gets, so the
                // document starts blank and takes its contents only from the form.
                IInspectorNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectorNcmrDoc);
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add through the bubble event, and the document's
                // ErrorDescription is placed in the translated message shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception e)
            {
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
        /// Runs once the add has gone through, so failures here are only shown in the status bar
        /// and logged, and nothing is cancelled.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var formDataSources = form.DataSources;
            var userDataSources = formDataSources.UserDataSources;
            try
            {
                // These seven values are blanked after a successful add, and the same seven are
                // blanked again before a delete.
                userDataSources.Item("InEmpFrDs").ValueEx = "";
                userDataSources.Item("InEmpScDs").ValueEx = "";
                userDataSources.Item("InEmpLsDs").ValueEx = "";
                userDataSources.Item("InGrCodDs").ValueEx = "";
                userDataSources.Item("InGrNamDs").ValueEx = "";
                userDataSources.Item("InGrRmkDs").ValueEx = "";
                userDataSources.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releases go from the innermost object outward, first the user data sources, then
                // the form's data sources, then the form.
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(formDataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add and delete, this path does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields and released only if the update is refused, because
                // OnFormDataUpdateAfter reloads this same object back into this same form once the
                // update is done.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectorNcmrDoc);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // If the document refuses the update, the form reference is released and cleared
                // at once because no after event is expected. The tempUdo field keeps its object.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
                // The null check covers a failure before the field was set.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Uses the form and document stored by OnFormDataUpdateBefore instead of the event's own
        /// form, and the finally clears the field after releasing it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // The update path never freezes the form itself, so unfreezing here only balances
                // a freeze made elsewhere; it is repeated in the catch because the finally only
                // releases the form.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IInspectorNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectorNcmrDoc);
                (udo as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, the delete is cancelled and the method returns
                // early; the outer finally still unfreezes and releases the form.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                var formDataSources = form.DataSources;
                var userDataSources = formDataSources.UserDataSources;
                // Any failure while blanking these values is ignored and does not cancel the
                // delete. The inner finally still releases both data source objects.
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
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(formDataSources);
                }
            }
            catch (Exception e)
            {
                // Any other failure, including one from the factory or LoadFromForm, cancels the
                // delete with the error text.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // Loading the document from the form and then writing it back lets
                // LoadToFormAfterLoad fill the form from the values just loaded.
                IInspectorNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectorNcmrDoc);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode is left as it is; any other mode is set to OK after the
                // document has written its values.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // The load has already happened, so an error is only reported and logged, and the
                // form is still unfrozen in the finally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Data events for any other form type are ignored, which keeps this handler limited to
            // the DORBEFEN_InsNcmr form named in the attribute above.
            if (businessObjectInfo.FormTypeEx != "DORBEFEN_InsNcmr")
                return false;
            return true;
        }
    }
}
