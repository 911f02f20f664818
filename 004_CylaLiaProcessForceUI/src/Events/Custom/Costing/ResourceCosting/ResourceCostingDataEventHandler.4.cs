/*
 * Handles data events of the resource costing form. Before add, update and delete, a resource
 * costing document is built from the form and checked, and the action is cancelled with
 * SetBubbleEvent(false) when the check or any call fails. Update spans two events:
 * OnFormDataUpdateBefore keeps the form and document in the fields tempForm and tempUdo and leaves
 * the form frozen on success, and OnFormDataUpdateAfter writes that same document back and thaws
 * the form, so it relies on the before handler having run. A "Load" user data source is set to "0"
 * before each load and to "1" after each update. After a load, the cost matrix is made editable or
 * read-only by cost category and an editing switch.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler() { }

        /// <summary>
        /// The document is filled from the form and validated by LoadToFormBeforeAdd. A false
        /// result shows the document's ErrorDescription and cancels the add. The finally block
        /// thaws the form on every path, including the early return.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCosting) as API.Documents.Costing.ResourceCosting.IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, showErrorInfo:true, ex: ex);
                // An exception also cancels the add, with the message shown and registered.
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try 
            {
                // Clears ORCTRscNm once the add has gone through. Any exception is ignored, so
                // this step can never turn a completed add into an error.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception) { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields so OnFormDataUpdateAfter writes back the same document to the
                // same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCosting) as API.Documents.Costing.ResourceCosting.IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                
                // Changing a record with cost category "000" while editing is enabled needs
                // confirmation first.
                if(tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled())
                {
                    // A return of 2 means the second button, labelled Cancel, was pressed. The
                    // form is thawed and the update is cancelled.
                    if(ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"),2,Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"),Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel")) == 2)
                    {
                        tempForm.Freeze(false);
                        this.SetBubbleEvent(false);
                        return;
                    }
                }
                // There is no finally block here. On success the form stays frozen until
                // OnFormDataUpdateAfter thaws it, so this thaw covers only the refused case.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, showErrorInfo: true, ex: ex);
                // After a failure or refusal the after-update event is not expected, so the form
                // frozen above is thawed here.
                tempForm?.Freeze(false);
                SetBubbleEvent(false);
            }
        }


        /// <summary>
        /// Runs after a successful update. The "Load" marker and the reload are in separate try
        /// blocks, so a failure in one step does not skip the next.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Ensures the "Load" source exists before it is set below. Any failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try 
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Thaws the form frozen in OnFormDataUpdateBefore. The catch block thaws it too,
                // so a failed reload does not leave the form frozen.
                tempForm.Freeze(false);
            }
            catch(Exception ex) 
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, showErrorInfo: true, ex: ex);
            }
            
            
            try
            {
                // Marks that an update has just been written back, in contrast to the "0" set
                // before each load.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCosting) as API.Documents.Costing.ResourceCosting.IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the record may go. If it may not, the document's
                // ErrorDescription is shown and the delete is cancelled.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
                else
                {
                    try 
                    {
                        // ORCTRscNm is cleared only when the delete is allowed. Any failure is
                        // ignored, as in OnFormDataAddAfter.
                        form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    } catch (Exception) { }
                    
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, showErrorInfo: true, ex: ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // When Item throws, for example because the source is missing, the catch creates
                // "Load" with length 5 and then sets it.
                form.DataSources.UserDataSources.Item("Load").Value = "0"; 
            }
            catch
            { 
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceCosting) as API.Documents.Costing.ResourceCosting.IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // In view mode the document is still reloaded, but the matrix settings and the
                // form mode are left as they are.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    var costMatrix = form.Items.Item("RctCstMtx");

                    // Category "000" with editing disabled gives a read-only cost matrix. Every
                    // other combination gives an editable one, so this must match the confirmation
                    // rule in OnFormDataUpdateBefore.
                    if (udo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled())
                    {
                        costMatrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                    }
                    else
                    {
                        costMatrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(form, true);
                    }

                    // After the reload and the matrix changes, the form is put back into OK mode.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, showErrorInfo: true, ex: ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_RscCost are handled, the same ID given to EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
