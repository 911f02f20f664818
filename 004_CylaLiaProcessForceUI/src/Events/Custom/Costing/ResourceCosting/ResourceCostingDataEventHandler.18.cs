/*
 * Handles SAP Business One form data events (add, update, delete, load) for the resource costing
 * form. Each handler copies the form into a fresh resource costing document, lets that document
 * validate or refill the form, and cancels the event with SetBubbleEvent(false) on failure or
 * exception. Update is split across two callbacks that share the fields tempForm and tempUdo, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. A user data source named "Load" is
 * set to "0" before a record loads and to "1" after an update completes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler()
          : base()
        {
        }

        /// <summary>
        /// Builds a document from the form and lets LoadToFormBeforeAdd validate or prepare it. A
        /// false result or any exception shows an error and cancels the add. The finally block
        /// unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // If the factory result is not an IResourceCosting or UIUDOBean, the as-casts
                // yield null and the next call throws, which the catch turns into a cancelled add.
                IResourceCosting udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Clears the "ORCTRscNm" user data source after a successful add; any exception is
        /// swallowed, for example when the form has no such source.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Stores the form and document in fields for OnFormDataUpdateAfter. On success the form
        /// stays frozen, and the After handler unfreezes it, so every failure path here has to
        /// unfreeze explicitly.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                //added cost category resource default - id idicates that this costing for resource is created when updating related price list
                if (tempUdo.U_CostCategoryCode == "000")
                {
                    // Confirmation is asked only when the cost category is "000" and editing is
                    // enabled; with editing disabled the update goes ahead without a prompt.
                    if (ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        string message = Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion");

                        // The second button is Cancel, so a return value of 2 unfreezes the form
                        // and cancels the update before LoadToFormBeforeUpdate runs.
                        if (ConnectionHolder.Application.MessageBox(message, 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
                        {
                            tempForm.Freeze(false);
                            SetBubbleEvent(false);
                            return;
                        }
                    }
                }
                // A false result means the document rejected the update; its ErrorDescription is
                // shown.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // tempForm may still be null if reading CurrentForm threw before the first
                // assignment, so it is checked before unfreezing.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo left by OnFormDataUpdateBefore to reload the saved document
        /// into the form and release the freeze taken there.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add throws when "Load" already exists, and that exception is ignored, so this
                // only creates the source when it is missing.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // Marks the form as loaded after the refresh; a failure here is ignored.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; } catch (System.Exception) { }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false and shows the document's
        /// ErrorDescription. Otherwise it clears "ORCTRscNm" and lets the delete proceed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCosting udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (System.Exception) { }
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Resets "Load" to "0". If the source does not exist yet, Item throws and the catch
        /// creates it (length 5) before setting it.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Refills the form from its own data through a document round trip. Outside view mode it
        /// sets whether the cost matrix can be edited, then sets the form back to OK mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCosting udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                if(form.Mode != BoFormMode.fm_VIEW_MODE) 
                {
                    SAPbouiCOM.Item mtrx = form.Items.Item("RctCstMtx");
                    // Example: category "000" with editing disabled makes the matrix read-only.
                    // Category "000" with editing enabled, or any other category, leaves it
                    // editable.
                    if (udo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))//costing is created when changes in PriceList
                    {
                        mtrx.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                    }                
                    else
                    {
                        mtrx.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(form, true);
                    }
                    // This is reached only outside view mode; a form in view mode keeps its mode.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_RscCost" are handled, the same value
        /// given in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }

    }
}
