/*
 * Handles the data events of the inspector form: add, update, delete and load. Each handler
 * creates an inspector document through UdoFactoryClass, fills it from the form with LoadFromForm,
 * and then calls the matching hook or check. A false result or an exception in a before event
 * cancels the action through SetBubbleEvent(false, message) with a translated error. Update is
 * split across two events that share the tempForm and tempUdo fields: the before step sets them
 * and the after step uses them, then releases and clears them. The form COM objects are released
 * in finally blocks.
 */
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    using CylaLia.ProcessForce.API.UI.Tools;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Inspector")]
    partial class InspectorDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// The document is checked against the form's current values before the add; if
        /// LoadToFormBeforeAdd returns false, the add is cancelled and the document's
        /// ErrorDescription is placed in the translated add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze holds off redraws while the document reads the form. The finally
                // block unfreezes and releases the form on every path, including a cancelled add.
                Form.Freeze(true);
                API.Documents.QualityControl.Inspector.IInspector udo = null;
                udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspector);
                
                ((udo as API.Core.UIUDOBean)).LoadFromForm(Form, true);
                
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(Form))
                {
                    
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            var DataSource = Form.DataSources;
            var UserDataSource = DataSource.UserDataSources;
            try
            {
                // After a successful add, these seven user data sources are reset to empty strings
                // so the values entered for the saved record are not left on the form.
                UserDataSource.Item("InEmpFrDs").ValueEx = "";
                UserDataSource.Item("InEmpScDs").ValueEx = "";
                UserDataSource.Item("InEmpLsDs").ValueEx = "";
                UserDataSource.Item("InGrCodDs").ValueEx = "";
                UserDataSource.Item("InGrNamDs").ValueEx = "";
                UserDataSource.Item("InGrRmkDs").ValueEx = "";
                UserDataSource.Item("InWhsCdDs").ValueEx = "";
                
            }catch (Exception Ex)
            {
                // Errors here are only shown on the status bar. No SetBubbleEvent is used because
                // the add has already taken place.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                // The objects are released in reverse order of how they were obtained: the user
                // data sources, then the data sources, then the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields rather than locals because
                // OnFormDataUpdateAfter writes this same document back to this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspector);
                ((tempUdo as API.Core.UIUDOBean)).LoadFromForm(tempForm, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // When the check fails, the form is released and tempForm is set to null here,
                    // because the cancelled update does not reach the after step's cleanup.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                // The null check covers an exception thrown before tempForm was assigned; in that
                // case there is nothing to release.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success path and the error path, so the form
                // does not stay frozen after an update.
                tempForm.Freeze(false);
            }
            catch (Exception Ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                // Clearing tempForm after the release means a later update cannot reuse a released
                // form reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public InspectorDataEventHandler()
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);

                API.Documents.QualityControl.Inspector.IInspector udo = null;
                udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspector);
                ((udo as API.Core.UIUDOBean)).LoadFromForm(Form, true);
                // If CanDelete returns false, the delete is cancelled with a translated message
                // that carries no error details.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var DataSource = Form.DataSources;
                    var UserDataSource = DataSource.UserDataSources;
                    // Any failure while clearing the data sources is ignored, so it cannot cancel
                    // a delete that has already been allowed.
                    try
                    {
                        UserDataSource.Item("InEmpFrDs").ValueEx = "";
                        UserDataSource.Item("InEmpScDs").ValueEx = "";
                        UserDataSource.Item("InEmpLsDs").ValueEx = "";
                        UserDataSource.Item("InGrCodDs").ValueEx = "";
                        UserDataSource.Item("InGrNamDs").ValueEx = "";
                        UserDataSource.Item("InGrRmkDs").ValueEx = "";
                        UserDataSource.Item("InWhsCdDs").ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The inner finally releases only the data source wrappers; the outer
                        // finally still owns Form and releases it.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSource);
                    }
                }
               
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                API.Documents.QualityControl.Inspector.IInspector udo = null;
                udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspector);
                ((udo as API.Core.UIUDOBean)).LoadFromForm(Form, true);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(Form);
                // Any mode except view is forced to OK mode. For example, a form left in update
                // mode becomes OK, while a view-mode form stays read-only.
                if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                }
            }
            catch (Exception Ex)
            {
                // Load errors are only reported on the status bar; the load itself is not
                // cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The filter returns true only for the exact form type DORBEFEN_Inspector, which is
            // the same form type named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
