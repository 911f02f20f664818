/*
 * Runs the add, update, delete and load data events of the resource costing form through the
 * IResourceCosting document. Each handler creates a document, fills it from the form, and then
 * validates it or writes it back to the form. It cancels the event with SetBubbleEvent(false) and
 * a status bar message when validation fails. The form is frozen while a handler works. Update is
 * split across two events: the before handler stores the form and document in the tempForm and
 * tempUdo fields and, on success, leaves the form frozen; the after handler uses those fields to
 * refresh and unfreeze it. The "Load" user data source is set to "0" before a load and to "1" at
 * the end of an update.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IResourceCosting resourceCosting = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;

                (resourceCosting as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd cancels the add and shows the document's
                // ErrorDescription. The finally block unfreezes the form on every path.
                if (!(resourceCosting as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", resourceCosting.ErrorDescription);

                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);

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
                // Errors while clearing this user data source are ignored, so they cannot disturb
                // an add that has already completed.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception) { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // The question is asked only for category code "000" when editing is enabled.
                // Choosing the second button, Cancel, unfreezes the form and cancels the update.
                if ((tempUdo.U_CostCategoryCode == "000") && ResourceCostingGuiTools.IsEditingEnabled(string.Empty) && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel")) == 2)
                {
                    tempForm.Freeze(false);

                    this.SetBubbleEvent(false);
                }
                else
                {
                    // On success, the form stays frozen until OnFormDataUpdateAfter unfreezes it.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);

                        tempForm.Freeze(false);

                        this.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unfreezing here is best effort, so a failure in it does not hide the original
                // error message.
                try
                {
                    if (tempForm != null)
                    {
                        tempForm.Freeze(false);
                    }
                }
                catch (Exception) { }

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);

                ExceptionHandler.RegisterError(ex.Message, true, ex);

                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure of this Add is ignored. The value of "Load" is set separately at the
                // end of this method.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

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
                // "1" marks that the post-update refresh has run.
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

                IResourceCosting resourceCosting = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;

                (resourceCosting as UIUDOBean).LoadFromForm(form);

                // Deletion is refused with the document's ErrorDescription when CanDelete returns
                // false. The resource name source is cleared only when deletion may proceed.
                if (!resourceCosting.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", resourceCosting.ErrorDescription);

                    this.SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);

                ExceptionHandler.RegisterError(ex.Message, true, ex);

                this.SetBubbleEvent(false);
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
                // If setting the flag throws, the catch creates the "Load" source and then sets
                // it. Either way, the flag reads "0" before the load starts.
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

                // The document is filled from the freshly loaded form and written back, so its
                // logic shapes what the form shows.
                IResourceCosting resourceCosting = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCosting) as IResourceCosting;

                (resourceCosting as UIUDOBean).LoadFromForm(form);
                (resourceCosting as UIUDOBean).LoadToForm(form);

                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Item costsMatrixItem = form.Items.Item("RctCstMtx");

                    // The costs matrix is made read-only when the category code is "000" and
                    // editing is disabled. In every other case it is editable.
                    if ((resourceCosting.U_CostCategoryCode == "000") && (!ResourceCostingGuiTools.IsEditingEnabled(string.Empty)))
                    {
                        costsMatrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);

                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                    }
                    else
                    {
                        costsMatrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);

                        ResourceCostingGuiTools.SetCostsMatrix(form, true);
                    }

                    // OK mode is set after the values written above, so the form opens as
                    // unchanged. View mode is left untouched.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);

                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
