/*
 * Handles data events (add, update, delete, load) for the quality plan form identified in
 * HandleEvent. Each handler creates an empty quality plan document through the UDO factory, fills
 * it from the current form, and then runs the check or form write-back for that event. A failed
 * check or an exception cancels add, update or delete through SetBubbleEvent with a translated
 * message. Update is split across two events: OnFormDataUpdateBefore stores the form and document
 * in the tempForm and tempUdo fields, and OnFormDataUpdateAfter uses them. Handlers freeze the
 * form while working, then unfreeze it and release COM references.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.SystemCore.AddOnInfo;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_QualityPlan")]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Creates a new document and loads it from the form's current contents.
        /// LoadToFormBeforeAdd decides whether the add may proceed. A false result cancels the add
        /// and puts the document's ErrorDescription into the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repaints while the document reads and writes form fields. The
                // finally block unfreezes the form and releases its COM reference whether the
                // check passes, fails or throws.
                _form.Freeze(true);
                IQualityPlan udo = Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.QualityControl_QualityPlan);
                ((UIUDOBean)udo).LoadFromForm(_form, true);
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(_form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",udo.ErrorDescription));
                }
                

            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so the record is not added when validation
                // cannot finish. The exception is logged through RegisterError as well.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { _form.Freeze(false);Memory.ReleaseComObject(_form);}

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            // The data source wrappers are taken only so that the finally block can release them
            // together with the form.
            Form _form = businessObjectInfo.CurrentForm;
            DataSource _dataSource = _form.DataSources;
            UserDataSources userSources = _dataSource.UserDataSources;
            try
            {
                _form.Freeze(true);
                
                
            }
            catch { }
            finally { _form.Freeze(false); Memory.ReleaseComObject(userSources);Memory.ReleaseComObject(_dataSource);Memory.ReleaseComObject(_form);}
        }

        /// <summary>
        /// On success, this handler leaves the form frozen and keeps both tempForm and tempUdo in
        /// fields for OnFormDataUpdateAfter, which unfreezes and releases the form. The form is
        /// unfrozen and released here only when LoadToFormBeforeUpdate returns false or an
        /// exception is caught, because in those cases the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                
                
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_QualityPlan);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
                
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Writes the document stored by OnFormDataUpdateBefore back into the stored form and
        /// unfreezes it. Errors here go to the status bar and the error log instead of
        /// SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // Releases the form reference stored by OnFormDataUpdateBefore whether or not
            // LoadToForm succeeded. The current form is then fetched again from the event argument
            // for the steps below.
            Memory.ReleaseComObject(tempForm);
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                // Only a successful update switches the form to OK mode and sets the Load user
                // data source to "1".
                if (businessObjectInfo.ActionSuccess == true)
                {
                    _form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when the form has no user data source named Load. The catch
                        // then adds it as a short number of length 5 and sets it, so the first
                        // successful update on a form creates it.
                        _form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        _form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        _form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                

                }        
            
            }
            finally { _form.Freeze(false); Memory.ReleaseComObject(_form); }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           Form _form = businessObjectInfo.CurrentForm;
           try
            {
                _form.Freeze(true);
                IQualityPlan udo = Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.QualityControl_QualityPlan);
                ((UIUDOBean)udo).LoadFromForm(_form, true);
                // CanDelete is asked on the document loaded from the form. A false result cancels
                // the delete with a translated message that has no detail argument.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    DataSource _dataSource = _form.DataSources;
                    UserDataSources userSources = _dataSource.UserDataSources;

                    try
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userSources);
                        Memory.ReleaseComObject(_dataSource);
                    }
                }
            }
           catch (Exception ex)
           {
                // Any exception during the check also cancels the delete, so a record is not
                // deleted when the check cannot complete.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { _form.Freeze(false); Memory.ReleaseComObject(_form); }
        }

        /// <summary>
        /// Runs after a record is loaded into the form and passes the freshly built document to
        /// LoadToFormAfterLoad. Errors are shown on the status bar and logged; this handler never
        /// calls SetBubbleEvent.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                IQualityPlan udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_QualityPlan);
                ((UIUDOBean)udo).LoadFromForm(_form, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(_form);
                // View mode is kept as it is; any other mode is set to OK after the load.
                if (_form.Mode != BoFormMode.fm_VIEW_MODE)
                    _form.Mode = BoFormMode.fm_OK_MODE;
                

            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { _form.Freeze(false); Memory.ReleaseComObject(_form); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when FormTypeEx equals "DORBEFEN_QualityPlan", the same id given
            // to the EnableEvent attribute on this class.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan");
        }
    }
}
