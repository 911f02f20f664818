/*
 * Handles data events of the "DORBEFEN_RscCost" form type by building a resource costing document
 * from the form and checking it before add, update and delete. The add, delete and load handlers
 * each create their own document and freeze the form inside try/finally. Update is split across
 * two calls that share the class fields tempForm and tempUdo. OnFormDataUpdateBefore fills these
 * fields and, on success, leaves the form frozen, and OnFormDataUpdateAfter reuses them to reload
 * the form and unfreeze it, so it depends on the before step having run for the same form. A
 * "Load" user data source is set to "0" before a load and to "1" after an update reload.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Collections;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Costing.ResourceCosting;
using System;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler() : base()
        {

        }
        /// <summary>
        /// Runs before an add and returns false through SetBubbleEvent when the document built from
        /// the form fails its pre-add check or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try so the finally block can always release the freeze.
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // A new document is created on every call from an empty string and the RscCst
                // object type, so nothing is kept between adds.
                IResourceCosting tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCst) as IResourceCosting;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);


                // The document is first filled from the form, then LoadToFormBeforeAdd runs its
                // check. A false result means the check failed, and the document's
                // ErrorDescription is shown.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown, registered and also stops the add.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the ORCTRscNm user data source after a successful add. Any exception here
                // is caught and ignored, so the add result is not affected.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {

            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                // These are class fields, not locals, so OnFormDataUpdateAfter can reload this
                // same form from this same document.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCst) as IResourceCosting;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // The confirmation is asked only when the cost category code is "000" and editing
                // is enabled. In every other case the update goes straight to the check below.
                if (
                    tempUdo.U_CostCategoryCode == "000" &&
                    ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                {
                    // Shows a message box with two buttons: OK first, Cancel second.
                    var tempResult = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), string.Empty);

                    // The message box returns the 1-based index of the pressed button, so 2 means
                    // Cancel. With no finally block here, the freeze must be released by hand
                    // before the update is stopped.
                    if (2 == tempResult)
                    {
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                        return;
                    }

                }
                // If this check passes, the form stays frozen. The freeze is released later in
                // OnFormDataUpdateAfter.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The tempForm field can still be null if the exception came before its first
                // assignment.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Tries to add the "Load" data source with size 1. If it already exists, the
                // exception is ignored and the existing one is used.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception ex)
            {

            }
            // Writes the stored document back to the form and releases the freeze left by
            // OnFormDataUpdateBefore, on success and on error alike.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                
                // Marks that the reload after the update has finished. OnFormDataLoadBefore resets
                // this value to "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception ex)
            {
            }
            
        }

        /// <summary>
        /// Runs before a delete and stops it when the document's CanDelete returns false or an
        /// exception is thrown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IResourceCosting tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCst) as IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // The ORCTRscNm user data source is cleared only when deletion is allowed.
                        // A failure here is ignored.
                        tempForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                // If the "Load" data source does not exist yet, Item throws, and the catch creates
                // it with size 5 before setting it to "0".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // The document is filled from the form and written straight back, so LoadToForm
                // can apply its own form setup to the loaded record.
                IResourceCosting tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCst) as IResourceCosting;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // In view mode the matrix editability and the form mode are left unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Item costsMatrixItem = tempForm.Items.Item("RctCstMtx");
                    // The costs matrix is made read-only only when the cost category is "000" and
                    // editing is not enabled. Any other combination makes it editable.
                    if (tempUdo.U_CostCategoryCode == "000" &&
                        !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))

                    {
                        costsMatrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                            BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(tempForm, false);
                    }
                    else
                    {
                        costsMatrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                            BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(tempForm, true);
                    }

                    // Sets the form back to OK mode after the values were written, so the record
                    // opens as unmodified.
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events of the "DORBEFEN_RscCost" form type are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
