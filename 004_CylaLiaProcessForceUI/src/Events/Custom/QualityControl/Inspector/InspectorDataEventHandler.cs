/*
 * Handles the add, update, delete and load data events of inspector forms. Each handler builds an
 * inspector document through UdoFactoryClass and fills it from the form with LoadFromForm, then
 * lets the document validate the form or write values back to it. Before-events cancel the action
 * with SetBubbleEvent(false, ...) when validation fails or throws, while after-events can only
 * show the error on the status bar. An update spans two calls that share the tempForm and tempUdo
 * fields: OnFormDataUpdateBefore stores them and OnFormDataUpdateAfter uses them and then releases
 * the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryManagement;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    internal partial class InspectorDataEventHandler:ApplicationDataEvent
    {
        /// <summary>
        /// Nothing is set up here; the fields used by the update handlers are assigned only in
        /// OnFormDataUpdateBefore.
        /// </summary>
        public InspectorDataEventHandler()
        { }
        /// <summary>
        /// Runs before a new record is saved. The document is created with an empty first argument
        /// and filled from the form. LoadToFormBeforeAdd decides whether the add may go ahead, and
        /// a false result cancels it with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads from and writes to the form; the
                // finally block unfreezes the form on every path before releasing the COM
                // reference.
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.QualityControl.Inspector.IInspector tempUdo =  UdoFactoryClass.CreateDocument("",CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_DORBEFEN_OINS_D);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if(!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so a record is never saved after a
                // validation step that failed partway.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after the record is stored and empties seven user data sources, the same ones
        /// OnFormDataDeleteBefore clears.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource formDataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = formDataSource.UserDataSources;
            // If one Item lookup throws, the data sources after it keep their values and the error
            // is only shown, since the save can no longer be cancelled.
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Released in reverse order of acquisition: user data sources, then the
                // DataSources collection, then the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }            
        }

        
        /// <summary>
        /// Keeps the form and document in fields rather than locals, so OnFormDataUpdateAfter can
        /// push the validated document back onto the same form; for that reason the form is released
        /// here only when the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // tempUdo is kept beyond this call because OnFormDataUpdateAfter loads this same
                // validated document back onto the form.
                tempUdo =  UdoFactoryClass.CreateDocument("",CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_DORBEFEN_OINS_D);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // When LoadToFormBeforeUpdate returns false, the update is cancelled and the form
                // is released at once, because the after handler will not consume it.
                if(!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The check is needed because the exception may come from reading CurrentForm
                // itself, before tempForm was assigned.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Uses the form and document stored by OnFormDataUpdateBefore, so it expects that handler
        /// to have run first for the same update. LoadToForm writes the document's state back onto
        /// the saved form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.Freeze(true);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) lifts the freeze set above; the catch repeats it so a failed
                // LoadToForm still leaves the form unfrozen.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releasing and nulling tempForm here means each update-after uses up the form
                // captured by exactly one update-before.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Before deletion the document loaded from the form is asked CanDelete(). If it refuses,
        /// the delete is cancelled with a message. If it allows, the seven user data sources are
        /// cleared.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.QualityControl.Inspector.IInspector doc =  UdoFactoryClass.CreateDocument("",CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_DORBEFEN_OINS_D);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // The user data sources are cleared only in the else branch, so a refused delete
                // leaves the form's fields as they were.
                if (!doc.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
               
                else 
                {
                    SAPbouiCOM.DataSource formDataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = formDataSource.UserDataSources;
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
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSource);
                    }
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record is read into the form, the document is built from it. LoadToFormAfterLoad
        /// then fills in the rest of the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.QualityControl.Inspector.IInspector doc =  UdoFactoryClass.CreateDocument("",CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_DORBEFEN_OINS_D);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view mode is reset to OK mode after the writes above. A form
                // in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // An error here cannot stop the load, so it is only shown and registered, and the
                // form is still unfrozen and released in finally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_Inspector are handled; all others pass through
        /// untouched.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so the form type must equal the string
            // shown.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
