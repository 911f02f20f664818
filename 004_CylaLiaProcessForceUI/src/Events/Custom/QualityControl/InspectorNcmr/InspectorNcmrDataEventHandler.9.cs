/*
 * Handles SAP Business One form data events for the form type "DORBEFEN_InsNcmr". Before add,
 * update and delete, it builds an inspector NCMR document from the form's current values and lets
 * that object check or adjust the form. If the object refuses or throws, the event is cancelled
 * with a translated message. Update is split over two calls that share the tempForm and tempUdo
 * fields: the before-handler fills them, and the after-handler relies on them to write the
 * document back and then releases the form. After add, and before an allowed delete, seven user
 * data sources are emptied; after load, the form is set to OK mode unless it is in view mode.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI;

using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        public InspectorNcmrDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while the new document is filled from it and checked.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IInspectorNcmr inspectorNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorNcmr);

                (inspectorNcmr as UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add through SetBubbleEvent,
                // and the message carries the document's ErrorDescription.
                if (!(inspectorNcmr as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", inspectorNcmr.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception while loading or checking also cancels the add, so the record is
                // not added after the document failed to read the form.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
           
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing and releasing happen in finally, so they occur whether the add was
                // allowed, refused or failed.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After the add, the seven user data sources are set to empty strings, so the form shows
        /// them blank.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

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
            catch (Exception ex)
            {
                // A failure here only shows a status-bar error; the add itself has already gone
                // through and is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The COM objects are released in reverse order of acquisition: user data sources,
                // then the DataSources that held them, then the form.
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler releases the form only when the update is refused,
        /// because OnFormDataUpdateAfter still needs it through tempForm.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals so that OnFormDataUpdateAfter can reuse the
                // same form and document; a second update starting before the first one's
                // after-handler would overwrite them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // tempForm can still be null if reading CurrentForm threw, so it is checked before
                // being released.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Writes the document prepared by OnFormDataUpdateBefore back into the stored form and
        /// unfreezes it; finally releases the form and clears the field whether or not this worked.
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
                // The form is also unfrozen on failure, so an error does not leave it frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// CanDelete is asked of a document loaded from the form; a refusal cancels the delete and
        /// leaves the user data sources untouched.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IInspectorNcmr inspectorNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorNcmr);
                (inspectorNcmr as UIUDOBean).LoadFromForm(form, true);

                if (!inspectorNcmr.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                   
                }
                else
                {
                    // The user data sources are emptied only for an allowed delete, and errors
                    // while clearing them are swallowed, so they cannot reach the outer catch and
                    // cancel the delete.
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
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
                        // This inner finally releases only the data-source objects; the form is
                        // released by the outer finally.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record is loaded, the document is rebuilt from the form, and LoadToFormAfterLoad
        /// lets it adjust what the form shows.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IInspectorNcmr inspectorNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorNcmr);
                (inspectorNcmr as UIUDOBean).LoadFromForm(form, true);
                (inspectorNcmr as UIUDOBean).LoadToFormAfterLoad(form);


                // Any mode other than view becomes OK mode, so the freshly loaded record is shown
                // as unchanged; view mode is kept as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors only show a status-bar message, because this handler never cancels
                // the load event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals the same string given to EnableEvent on the
        /// class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
