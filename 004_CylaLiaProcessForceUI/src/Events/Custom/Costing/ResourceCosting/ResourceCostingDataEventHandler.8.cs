/*
 * Handles data events of the resource costing form. Before add, update or delete, each handler
 * builds a resource costing document from the form through the factory, validates it, and cancels
 * the event with a status bar error if validation fails or throws. After a load, the document is
 * written back into the form and the costs matrix is made editable or read-only. The update pair
 * shares state through tempForm and tempUdo: the before handler stores the form and document and
 * leaves the form frozen, and the after handler writes the document back and unfreezes it. A
 * "Load" user data source is set to "0" before a load and to "1" after an update.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    partial class ResourceCostingDataEventHandler :  ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler()
            : base()
        {
            
        }

        /// <summary>
        /// Validates a new document before it is added; calling SetBubbleEvent(false) stops the
        /// add, and the finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IResourceCosting udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.rcCostingRsc) as IResourceCosting;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);

                    // LoadToFormBeforeAdd reports failure by returning false, with the reason left
                    // in ErrorDescription.
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception here is shown to the user, registered, and also cancels the
                    // add.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
            ;
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // After a successful add, ORCTRscNm is cleared; errors are ignored, so a form
                    // without that source still completes the add.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;

                }
                catch (Exception) { }
            }
            catch (Exception e)
            {
                throw;
            }
            ;
        }

        /// <summary>
        /// Unlike the add and delete handlers, this has no finally block. On success the form stays
        /// frozen and tempForm/tempUdo stay set for OnFormDataUpdateAfter, so every cancelling path
        /// must unfreeze the form itself.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);

                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.rcCostingRsc) as IResourceCosting;
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);


                    // This runs only when the cost category code is "000" and editing is enabled.
                    // The user is asked to confirm, and MessageBox returns the 1-based index of
                    // the button pressed, so 2 means Cancel and the update is stopped.
                    if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled() && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel")) == 2)
                    {
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                        return;
                    }

                    // Validation failure unfreezes the form and cancels the update, with the
                    // reason from ErrorDescription.
                    if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        tempForm.Freeze(false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception e) { throw; };
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo for this same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding "Load" fails if the source already exists, for example after
                    // OnFormDataLoadBefore created it; that error is ignored and the source is
                    // then set below.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }
                try
                {

                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // This releases the freeze left in place by OnFormDataUpdateBefore; the catch
                    // block releases it too if LoadToForm throws.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {

                    // After an update, "Load" holds "1", whereas a load sets it to "0".
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { }

            }
            catch (Exception e) { throw; };
        }

        /// <summary>
        /// Checks deletion rules before the delete proceeds; the finally block unfreezes the form
        /// on every path.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IResourceCosting udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.rcCostingRsc) as IResourceCosting;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);

                    // If CanDelete returns false, the delete is cancelled with the reason from
                    // ErrorDescription.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                                                           udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                    else
                    {
                        try
                        {
                            // ORCTRscNm is cleared only when deletion is allowed, and errors are
                            // ignored as in OnFormDataAddAfter.
                            form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;

                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // If "Load" does not exist yet, Item throws, and the catch block creates it
                    // with length 5 before setting "0".
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception e) { throw; };
        }

        /// <summary>
        /// Rebuilds the document from the loaded form and writes it back through LoadToForm, then
        /// sets the matrix editability.
        /// </summary>
        public override void OnFormDataLoadAfter(ref  PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IResourceCosting udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.rcCostingRsc) as IResourceCosting;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    // In view mode, the matrix editability and the form mode are left unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        Item matrix = form.Items.Item("RctCstMtx");
                        
                        // Code "000" with editing disabled makes both the RctCstMtx matrix and the
                        // costs matrix read-only; any other case makes them editable.
                        if (udo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled())
                        {
                            matrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                            ResourceCostingGuiTools.SetCostsMatrix(form, false);
                        }
                        else
                        {
                            matrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                            ResourceCostingGuiTools.SetCostsMatrix(form, true);
                        }
                        // Setting OK mode after the form values and matrices were rewritten marks
                        // the freshly loaded record as unchanged.
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are reported and registered only; no bubble flag is set, so the
                    // load is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e) { throw; };
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This accepts only events from forms whose FormTypeEx is "DORBEFEN_RscCost", the
                // same string given to EnableEvent.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
            }
            catch (Exception e) { throw; };
        }


    }
}
