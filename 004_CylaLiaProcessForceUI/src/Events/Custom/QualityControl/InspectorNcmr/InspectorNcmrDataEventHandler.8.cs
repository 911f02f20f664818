/*
 * Handles SAP Business One data events (add, update, delete and load) for forms of type
 * "DORBEFEN_InsNcmr". Each handler builds an inspector NCMR document through UdoFactoryClass,
 * fills it from the form, and lets it validate or rewrite the form. The before-handlers cancel the
 * operation with SetBubbleEvent(false, ...) and a translated message when validation fails or an
 * exception occurs. An update spans two events: OnFormDataUpdateBefore stores the form and
 * document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reads them, so the
 * before-handler must run first.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messages;
using CylaLia.Core.Translations;
using CylaLia.Core.Models;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms.Design;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Choosefromlist;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.WinForm;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    internal partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        public InspectorNcmrDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Freezes the form, copies its contents into a new document and asks that document to
        /// prepare the form for the add. A false result or any exception cancels the add, with
        /// either the document's ErrorDescription or the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document starts from an empty key and ObjectTypes.Undefined, so its data
                // comes from LoadFromForm on the next line.
                IInspectorNcmr tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Undefined);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is unfrozen in finally, so every path leaves it responsive, including a
                // cancelled add.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Runs once the record has been added and clears seven user data sources. Errors here can
        /// no longer stop the add, so they are only shown on the status bar and logged.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // The data source collection and its UserDataSources are separate COM objects. The
            // finally block releases them in reverse order, before the form.
            DataSource dateSource = form.DataSources;
            UserDataSources userDataSources = dateSource.UserDataSources;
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dateSource);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Unlike add, this handler keeps the form and the document in tempForm and tempUdo so the
        /// after-handler can write the document back. It does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Undefined);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // On a rejected update, the stored form is released and cleared here, because
                    // the after-handler will not release it.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Checks for null because reading CurrentForm itself may be what threw, leaving
                // tempForm unset.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back into the stored form through
        /// LoadToForm. It relies on tempForm and tempUdo still being set. Afterwards tempForm is
        /// released and cleared, while tempUdo keeps its last document.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen here and in the catch block even though the before handler
                // never froze it; the finally block only releases it, so each path unfreezes on
                // its own.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already been saved, so failures are only reported and logged, not
                // cancelled.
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
        /// Asks the document loaded from the form whether it may be deleted. If CanDelete returns
        /// false, the delete is cancelled with a message that takes no argument. Otherwise seven
        /// user data sources are cleared before the delete continues.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr tempUdo = UdoFactoryClass.CreateDocument("",CylaLia.ProcessForce.API.Core.ObjectTypes.Undefined);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);   
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    DataSource dateSource;
                    UserDataSources userDataSources;
                    dateSource = form.DataSources;
                    userDataSources = dateSource.UserDataSources;
                    try
                    {
                        // Failures while clearing are swallowed by the empty catch, so they never
                        // block a permitted delete.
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
                        // Only the data source objects are released here; the form is released by
                        // the outer finally.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dateSource);
                        
                    }
                    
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
        /// Rebuilds a document from the freshly loaded form and lets LoadToFormAfterLoad adjust the
        /// form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr tempUdo = UdoFactoryClass.CreateDocument("",CylaLia.ProcessForce.API.Core.ObjectTypes.Undefined);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // After the form is refilled, its mode is set to OK. A form in view mode keeps
                // view mode. For example, fm_UPDATE_MODE becomes fm_OK_MODE, while fm_VIEW_MODE is
                // left as it is.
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
                Memory.ReleaseComObject(form); 
            }
        }
        /// <summary>
        /// Only events whose FormTypeEx is exactly "DORBEFEN_InsNcmr" are handled, the same string
        /// as in the EnableEvent attribute. Any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
