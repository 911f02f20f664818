/*
 * Checks ingredient master data form events before add, update and delete: each copies the form
 * into a new ingredient master data document from UdoFactoryClass and cancels the operation with a
 * status bar error when the document rejects it. After a load, the same kind of document writes
 * itself back onto the form. Update is split across two events that share the class members
 * tempForm and tempUdo. OnFormDataUpdateBefore fills them and leaves the form frozen on success,
 * and OnFormDataUpdateAfter writes the document to the form and unfreezes it, so the two must run
 * in that order. A "Load" user data source is set to "0" before a load and "4" after an update,
 * and is created when it does not exist yet.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;

using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using SharedTools.Aspects;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler: ApplicationDataEvent
    {
        /// <summary>
        /// Loads the form into a document and asks LoadToFormBeforeAdd whether the add may go
        /// ahead. A false result or any exception sets the bubble event to false, which cancels the
        /// add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while the document reads and writes form items, and
                    // the finally block unfreezes the form on every path, including exceptions and
                    // cancellation.
                    tempForm.Freeze(true);
                    IIngredientMasterData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }

                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally { tempForm.Freeze(false); }

            }
            catch (System.Exception) { throw; }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Unlike the add handler, this stores the form and document in class members rather than
        /// locals so OnFormDataUpdateAfter can reuse them. On success the form stays frozen; it is
        /// unfrozen here only when the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                        tempForm.Freeze(false);
                    }

                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception) { throw; }
        }
        
        /// <summary>
        /// Runs after a successful update, reusing the form and document captured by
        /// OnFormDataUpdateBefore and unfreezing the form that method left frozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when the "Load" source does not exist yet, so the catch adds it as a
                // short number of size 5 and then sets the same value.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4"; 
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4"; 
            }
            // Errors here are shown and logged but not rethrown, and the form is unfrozen in both
            // branches.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        } 

        /// <summary>
        /// Builds a document from the form and cancels the delete when CanDelete returns false or
        /// an exception occurs. The error text comes from ErrorDescription or from the exception.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm;
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IIngredientMasterData tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData) as IIngredientMasterData;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }

            }
            catch (System.Exception) { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm;
            try
            {
                sapForm = businessObjectInfo.CurrentForm;
                try
                {
                    sapForm.Freeze(true);
                    // The document first reads the form's current values and then writes its own
                    // setup back onto the same form.
                    IIngredientMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData) as IIngredientMasterData;
                    // Post to udo form
                    (udo as UIUDOBean).LoadFromForm(sapForm);
                    // Setup udo
                    (udo as UIUDOBean).LoadToForm(sapForm);
                    // A form in view mode is left as it is; any other mode is set to OK mode after
                    // LoadToForm has written to the form.
                    if (sapForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        sapForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception e)
                {
                    // Load errors are shown and logged but cancel nothing, since this handler runs
                    // after the load.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally { sapForm.Freeze(false); }

            }
            catch (System.Exception) { throw; }
        }

        /// <summary>
        /// Limits this handler to events whose form type matches exactly; events from other forms
        /// are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            	return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }


        // Description  :   Handle basic parameters setup before load
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The base handler runs first, then "Load" is reset to "0", and the source is
                // created when Item throws because it is missing.
                base.OnFormDataLoadBefore(ref businessObjectInfo);
                try
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (System.Exception) { throw; }
        }
    }
}
