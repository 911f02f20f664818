/*
 * Handles SAP Business One form data events for "DORBEFEN_Inspector" forms. For each event it
 * builds an inspector document from the form and lets that document check or refill the form
 * around add, update, delete and load. The before-add and before-delete checks can cancel the
 * operation through SetBubbleEvent(false, ...) with a translated message. Update is split across
 * two calls: the before handler keeps the form and the document in fields, and the after handler
 * writes the document back and releases the form, so the two must run in that order. After an add,
 * and before a permitted delete, seven user data sources are reset to empty strings.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

using CylaLia.Core.DI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    class InspectorDataEventHandler : ApplicationDataEvent
    {
        public InspectorDataEventHandler()
        {
        }
        /// <summary>
        /// Reads the form into a new inspector document and asks it to prepare the form for the
        /// add. A false result cancels the add and shows the document's ErrorDescription; any
        /// exception also cancels it, with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspector tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                tempUdo.LoadFromForm(tempForm, true);
                if (!tempUdo.LoadToFormBeforeAdd(tempForm))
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
                // The finally block unfreezes and releases the form on every path, including after
                // a cancelled add or an exception, so the form is never left frozen.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after the add and resets the seven user data sources (for example InEmpFrDs and
        /// InWhsCdDs) to empty strings.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            DataSource tempDataSource = null;
            UserDataSources tempUserDataSources = null;
            tempForm = businessObjectInfo.CurrentForm;
            tempDataSource = tempForm.DataSources;
            tempUserDataSources = tempDataSource.UserDataSources;
            try
            {
                (tempUserDataSources.Item("InEmpFrDs")).ValueEx = "";
                (tempUserDataSources.Item("InEmpScDs")).ValueEx = "";
                (tempUserDataSources.Item("InEmpLsDs")).ValueEx = "";
                (tempUserDataSources.Item("InGrCodDs")).ValueEx = "";
                (tempUserDataSources.Item("InGrNamDs")).ValueEx = "";
                (tempUserDataSources.Item("InGrRmkDs")).ValueEx = "";
                (tempUserDataSources.Item("InWhsCdDs")).ValueEx = "";
                
            }
            catch (Exception ex)
            {
                // This handler reports problems through the status bar instead of calling
                // SetBubbleEvent, so an error here does not cancel anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the objects in reverse order of how they were obtained: the user data
                // sources, then the data sources, then the form.
                Memory.ReleaseComObject(tempUserDataSources);
                Memory.ReleaseComObject(tempDataSource);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// State shared between OnFormDataUpdateBefore and OnFormDataUpdateAfter. It holds the
        /// document and form from the before call so the after call can write that same document
        /// back to the form.
        /// </summary>
        private IInspector tempUdo;
        private Form tempForm;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Releases a form left over from an earlier update-before whose matching
                // update-after never ran, before the field is overwritten.
                if (tempForm != null) Memory.ReleaseComObject(tempForm);
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                tempUdo.LoadFromForm(tempForm, true);
                // If the update check fails, the update is cancelled and the kept form is released
                // and cleared here, because this handler has no finally block.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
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
                if (tempForm != null) Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Depends on the fields set by OnFormDataUpdateBefore. It writes the document prepared
        /// there back onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.Freeze(true);
                tempUdo.LoadToForm(tempForm);
                // Like the add, delete and load handlers, this method freezes the form while it
                // writes to it and releases the form kept by the update-before handler at the end.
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
                // Clearing the field here means the next update-before starts with no leftover
                // form.
                if (tempForm != null) Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Loads the form into a new document and cancels the delete when CanDelete returns false.
        /// When the delete is allowed, it clears the same seven user data sources before the delete
        /// goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspector tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                tempUdo.LoadFromForm(tempForm, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                   
                }
                else
                {
                     
                      DataSource tempDataSource = tempForm.DataSources;
                      UserDataSources tempUserDataSources = tempDataSource.UserDataSources;
                      try
                      {
                        (tempUserDataSources.Item("InEmpFrDs")).ValueEx = "";
                        (tempUserDataSources.Item("InEmpScDs")).ValueEx = "";
                        (tempUserDataSources.Item("InEmpLsDs")).ValueEx = "";
                        (tempUserDataSources.Item("InGrCodDs")).ValueEx = "";
                        (tempUserDataSources.Item("InGrNamDs")).ValueEx = "";
                        (tempUserDataSources.Item("InGrRmkDs")).ValueEx = "";
                        (tempUserDataSources.Item("InWhsCdDs")).ValueEx = "";
                      }
                      catch
                      {
                       
                      }
                      finally
                      {
                        // Only the data source objects are released here; the form is released by
                        // the outer finally block.
                        Memory.ReleaseComObject(tempUserDataSources);
                        Memory.ReleaseComObject(tempDataSource);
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
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Refreshes the form from a document built from the just-loaded data, then sets the form
        /// mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspector tempInspector = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                tempInspector.LoadFromForm(tempForm, true);
                tempInspector.LoadToFormAfterLoad(tempForm);
                // Sets the form to OK mode after the load unless it is in view mode. For example,
                // fm_UPDATE_MODE becomes fm_OK_MODE, while fm_VIEW_MODE is left unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE) tempForm.Mode = BoFormMode.fm_OK_MODE;
            }

            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }

        }

        /// <summary>
        /// Accepts only events whose FormTypeEx equals the same string as the EnableEvent
        /// attribute; the == comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }

    
    }
}
