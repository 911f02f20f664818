/*
 * Runs checks and form refreshes around SAP Business One data events for forms of type
 * "DORBEFEN_RscCost", using a resource costing document built from the form's current values.
 * Before add, update and delete, the document checks or refuses the operation. A refusal or
 * exception shows a status-bar error and cancels the event through SetBubbleEvent(false). The
 * update pair shares the tempForm and tempUdo fields: the before handler sets them and the after
 * handler reads them, so the before handler must run first. The "Load" user data source is set to
 * "0" before each load and to "1" after an update reload.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.Core.Connection;
using CylaLia.Core.Resources;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting {
    [EnableEvent("DORBEFEN_RscCost")]
    partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler() : base() { }

        /// <summary>
        /// The form is frozen while the document is built and checked, and the finally block
        /// unfreezes it whether the add goes ahead, is refused or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // A new empty document is filled from the form, and LoadToFormBeforeAdd then
                // decides whether the add may go ahead, reporting its reason in ErrorDescription.
                IResourceCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting) as IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
                    // Cancelling the bubble stops the add, so nothing is saved.
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                // Any exception also cancels the add rather than letting a partly checked record
                // through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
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
                // After a successful add the ORCTRscNm user data source is cleared; any exception,
                // such as a missing data source, is swallowed.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On success the form is left frozen and stored with the document in tempForm and tempUdo,
        /// so OnFormDataUpdateAfter can unfreeze it and reload the same document.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting) as IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A record in cost category "000" while editing is enabled needs confirmation;
                // MessageBox returns 2 for the second button (Cancel), which unfreezes the form
                // and cancels the update.
                if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                {
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
                    {
                        tempForm.Freeze(false);
                        this.SetBubbleEvent(false);

                        return;
                    }
                }


                // A false result cancels the update, so the after event does not run and the
                // frozen form is unfrozen here.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // The document's ErrorDescription gives the reason shown to the user.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check prevents a second exception here when no form has been stored in
                // tempForm.
                if (tempForm != null)
                    tempForm.Freeze(false);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// This handler uses the form and document stored by OnFormDataUpdateBefore rather than
        /// businessObjectInfo. Each of its three steps has its own try block, so a failure in one
        /// does not skip the others.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" throws if the data source already exists; the empty catch makes
                // this an "add if missing" step.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // This unfreezes the form that the before handler left frozen; the catch below
                // also unfreezes it if the reload throws.
                tempForm.Freeze(false);

            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // "1" marks that the reload after the update has run; OnFormDataLoadBefore sets it
                // back to "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        /// <summary>
        /// When CanDelete refuses, the delete is cancelled with the document's reason. Otherwise
        /// ORCTRscNm is cleared and the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IResourceCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting) as IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                    this.SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Item throws when "Load" does not exist yet, so the catch creates it (size 5) and then
        /// sets it to "0".
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try { form.DataSources.UserDataSources.Item("Load").Value = "0"; }
            catch {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// The document is read from the newly loaded form and written back. In any mode other than
        /// view, the cost matrix is then made editable or read-only.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IResourceCosting udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceCosting) as IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    SAPbouiCOM.Item item = form.Items.Item("RctCstMtx");
                    // Category "000" with editing disabled makes the RctCstMtx matrix and the
                    // costs matrix read-only. Any other category, or editing enabled, makes them
                    // editable.
                    if (udo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        item.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                    }
                    else
                    {
                        item.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(form, true);
                    }
                    // The mode is set to OK after the values and attributes are written, so the
                    // loaded record is shown as unchanged.
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals "DORBEFEN_RscCost" are accepted, which matches
            // the EnableEvent attribute on the class.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost");
        }
    }   
}
