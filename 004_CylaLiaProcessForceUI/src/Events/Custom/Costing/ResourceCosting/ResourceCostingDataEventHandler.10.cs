/*
 * Handles the add, update, delete and load data events of forms whose type is "DORBEFEN_RscCost".
 * Most handlers create a resource costing document through the factory, fill it from the form, and
 * then either validate it or write it back to the form. On a failure the handler shows a
 * status-bar message, registers the error and cancels the event with SetBubbleEvent(false). The
 * update-before and update-after handlers share the tempForm and tempUdo fields, so the
 * update-after handler relies on the update-before handler having run first. A "Load" user data
 * source is set to "0" before a load and to "1" after an update reload.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler()
        {
        }



        /// <summary>
        /// Fills a new document from the form and asks LoadToFormBeforeAdd to prepare it. A false
        /// result cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The outer catch only rethrows, so a failure while reading CurrentForm still reaches
            // the caller.
            try
            {
                var frm = businessObjectInfo.CurrentForm;
                try
                {
                    // The finally block below unfreezes the form on every path, including a
                    // cancelled add and a caught exception.
                    frm.Freeze(true);
                    IResourceCosting udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCostingUDO) as IResourceCosting;
                    ((UIUDOBean)udo).LoadFromForm(frm);
                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(frm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a successful add, the ORCTRscNm field is cleared. Any failure here, such
                // as a missing data source, is ignored.
                try { businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty; } catch (Exception) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // These are kept in fields rather than locals because OnFormDataUpdateAfter
                    // reuses the same form and document once the update has been written.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCostingUDO) as IResourceCosting;
                    ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                    // The question is asked only when the category code is "000" and editing is
                    // enabled, because && stops at the first false test. A MessageBox result of 2
                    // means the second button, Cancel, was pressed, and the update is then
                    // abandoned.
                    if(tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled()
                        && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
                        {
                            // This method has no finally block, so each exit that cancels the
                            // update unfreezes the form itself. On success the form stays frozen
                            // until OnFormDataUpdateAfter releases it.
                            tempForm.Freeze(false);
                            this.SetBubbleEvent(false);
                            return;
                    }
                   
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // The ?. guards against tempForm being null when the exception came before it
                    // was assigned.
                    tempForm?.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure the "Load" data source exists before it is set below. If adding
                // fails, for example because the source is already there, the error is ignored.
                try { tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1); }
                catch (Exception) { }
                try
                {
                    ((UIUDOBean)tempUdo).LoadToForm(tempForm);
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
                    // Marks "Load" as "1" only after the reload has been attempted.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    IResourceCosting udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCostingUDO) as IResourceCosting;
                    ((UIUDOBean)udo).LoadFromForm(frm);

                    // Deletion goes ahead only when CanDelete approves it. In that case the
                    // ORCTRscNm field is also cleared; otherwise the delete is cancelled with the
                    // document's ErrorDescription.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        try { frm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty; }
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
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = businessObjectInfo.CurrentForm;
                // Resets "Load" to "0" before each load. If the data source cannot be found, the
                // catch creates it and then sets it.
                try { frm.DataSources.UserDataSources.Item("Load").Value = "0"; }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    // The document is loaded from the freshly loaded form and written straight
                    // back, so the form shows what LoadToForm produces from that data.
                    IResourceCosting udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCostingUDO) as IResourceCosting;
                    ((UIUDOBean)udo).LoadFromForm(frm);
                    ((UIUDOBean)udo).LoadToForm(frm);

                    // In view mode the matrix editability and the form mode are left unchanged.
                    if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        var item = frm.Items.Item("RctCstMtx");
                        // When the category code is "000" and editing is disabled, matrix
                        // RctCstMtx is made read-only in every form mode (-1) and the costs matrix
                        // is set up with false. In all other cases the matrix is editable and the
                        // default setup runs.
                        if (udo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled())
                        {
                            item.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                            ResourceCostingGuiTools.SetCostsMatrix(frm, false);
                        }
                        else
                        {
                            item.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                            ResourceCostingGuiTools.SetCostsMatrix(frm);
                        }

                        // After the matrix setup the form is put into OK mode, whichever branch
                        // ran.
                        frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are reported and registered, but the event is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of this type are handled; the value is the same as the
                // EnableEvent attribute on the class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
