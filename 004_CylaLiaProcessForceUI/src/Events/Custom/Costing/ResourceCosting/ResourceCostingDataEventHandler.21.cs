/*
 * Runs the add, update, delete and load steps of the form whose type is DORBEFEN_RscCost, each
 * Before handler checking the form through an IResourceCosting document and cancelling the step
 * when the check fails. Each handler builds a fresh document from the form with LoadFromForm, lets
 * the document validate it or write values back, and shows errors in the status bar. Update is
 * split across two calls: OnFormDataUpdateBefore fills tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them to reload the form. A user data source named "Load" is set to
 * "0" before each load and to "1" after an update's reload.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form, copies its values into a new document and lets LoadToFormBeforeAdd
        /// check them; if that returns false, its ErrorDescription is shown and the add is
        /// cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // The document is created for ObjectTypes.Releases and cast to IResourceCosting,
                // then cast to UIUDOBean to move values between it and the form.
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Releases) as
                    IResourceCosting;
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", doc.ErrorDescription);
                    // Passing false stops the add, so the record is not saved.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // Any exception also cancels the add, after it is shown and registered.
                SetBubbleEvent(false);
            }
            finally
            {
                // The finally block unfreezes the form on every path, including a cancelled add.
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // After a successful add the ORCTRscNm user data source is emptied; if this
                    // throws, the error is ignored and the add still completes.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are fields, not locals, because OnFormDataUpdateAfter
                // reuses them; the form is left frozen here and unfrozen in the After
                // handler, or here whenever the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Releases) as
                    IResourceCosting;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                // Asks for confirmation only when the cost category is "000" and
                // ResourceCostingGuiTools reports editing as enabled; other categories go straight
                // to the check below.
                if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                {
                    // MessageBox returns the number of the pressed button, so 2 means the second
                    // button, Cancel, was chosen; the form is unfrozen and the update is dropped.
                    if (ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
                    {
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                // LoadToFormBeforeUpdate checks the values; on false the form is unfrozen here
                // because OnFormDataUpdateAfter will not run for a cancelled update.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                // Skips the unfreeze when no form is held in tempForm.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on the values stored by OnFormDataUpdateBefore for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {           
            try
            {
                try
                {
                    // Creates the "Load" user data source; if Add throws, for instance because it
                    // already exists, the error is ignored so the reload still runs.
                    tempForm.DataSources.UserDataSources.Add("Load",SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,1);
                }
                catch (System.Exception)
                {
                }
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                    // Unfreezes on failure as well, since the form has stayed frozen since the
                    // Before step.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Marks the form as reloaded after an update; OnFormDataLoadBefore resets this
                // value to "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
              
            }
            catch (System.Exception)
            {
            }
            
            
        }

        /// <summary>
        /// Lets the delete proceed only when the document's CanDelete returns true; otherwise its
        /// ErrorDescription is shown and the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Releases) as
                    IResourceCosting;
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!doc.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", doc.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // Empties ORCTRscNm before the delete goes ahead, ignoring any error from
                        // it.
                        currentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when "Load" does not exist yet, so the catch creates it before
                // setting it to "0".
                currentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                currentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                currentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            
        }
        
        /// <summary>
        /// Rebuilds the document from the loaded form, writes it back, and outside view mode sets
        /// whether the RctCstMtx matrix can be edited.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Releases) as
                    IResourceCosting;
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    var itm = currentForm.Items.Item("RctCstMtx");

                    // The matrix becomes read-only only when the cost category is "000" and
                    // editing is not enabled; every other case makes it editable.
                    if (doc.U_CostCategoryCode == "000"  && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        itm.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(currentForm, false);
                    }
                    else
                    {
                        itm.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(currentForm, true);
                    }

                    // Sets the form back to OK mode once values have been written to it, so it is
                    // not shown as changed right after loading.
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                 StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                 CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);    
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles an event only when the form's FormTypeEx equals "DORBEFEN_RscCost", the same
            // string given in EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
