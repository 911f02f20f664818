/*
 * Handles data events for the resource form: before add, update and delete it builds a resource
 * document from the form and validates it, cancelling the event with a message when validation
 * fails or throws. The object built in a "before" handler is stored in tempResourceUdo and reused
 * by the matching "after" handler, so each after handler depends on its before handler having run
 * first; update also keeps its form in tempForm for OnFormDataUpdateAfter. After a load, a fresh
 * object decides which fields are editable, sets up planning columns and refills the resource
 * account combo box from a table query.
 */
using System;
using System.Threading.Tasks;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Grids;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.Resource;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    internal partial class ResourceDataEventHandler:ApplicationDataEvent
    {
        public ResourceDataEventHandler() { }

        /// <summary>
        /// SetBubbleEvent receives the result of LoadToFormBeforeAdd, so a false return cancels the
        /// add; any exception also cancels it with its message, and the finally unfreezes the form
        /// on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);

            // Kept in the shared field so OnFormDataAddAfter calls AfterAdd on this same instance.
            tempResourceUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;

            try
            {
                // The second argument true is passed here and in update, but not in the delete and
                // load handlers.
                tempResourceUdo.LoadFromForm(form, true);
                SetBubbleEvent(tempResourceUdo.LoadToFormBeforeAdd(form));
            }
            catch (ResourceTimesNotValidException rEx)
            {
                SetBubbleEvent(false, rEx.Message);
            }
            catch (OperationResourceInvalidCycleValueException orEx)
            {
                SetBubbleEvent(false, orEx.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Calls AfterAdd with the add result, then resets the form for the next entry. An error
        /// from AfterAdd is logged and shown but does not stop the reset of the cycle controls,
        /// data sources and subcontracting controls.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                tempResourceUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }


            // Any failure while resetting the cycle checkbox and the cyccap field is ignored.
            try
            {
                (form.Items.Item("hasCyc").Specific as CheckBox).Checked = false;
                form.Items.Item("cyccap").Enabled = false;
            }
            catch (Exception)
            {
            }
            // There is no catch here, so an exception from these data sources propagates to the
            // caller after the finally has unfrozen the form.
            try
            {
                form.DataSources.UserDataSources.Item("GrpNameDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ORCL_DbCod").ValueEx = string.Empty;
            }
            finally
            {
                form.Freeze(false);
            }

            ResourceEventHandler.SetSubcontractingControls(businessObjectInfo.CurrentForm, false, false, false);
        }

        /// <summary>
        /// Creating the object, LoadFromForm and CorrectResourceGroup run outside the try, so
        /// exceptions from them leave this handler instead of becoming a cancel message. A false
        /// return from LoadToFormBeforeUpdate cancels the update with the object's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            tempResourceUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
            tempResourceUdo.LoadFromForm(tempForm, true);
            (tempResourceUdo as global::CylaLia.ProcessForce.API.Documents.Resource.Resource).CorrectResourceGroup(tempForm);
            try
            {
                if (!tempResourceUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, tempResourceUdo.ErrorDescription);
                }
            }
            catch (UDOException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (ResourceTimesNotValidException rEx)
            {
                SetBubbleEvent(false, rEx.Message);
            }
            catch (OperationResourceInvalidCycleValueException orEx)
            {
                SetBubbleEvent(false, orEx.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Uses tempResourceUdo and tempForm from OnFormDataUpdateBefore, finishes the update and
        /// reloads the form from the same object. The final Freeze(false) sits after the catch, so
        /// it runs whether or not the update steps failed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempResourceUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                tempResourceUdo.LoadToForm(tempForm);
                try
                {
                    // If the Load user data source does not exist yet, Item throws; the catch then
                    // adds it as a short number of size 5 and sets the same value.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch
                {
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            tempForm.Freeze(false);

        }

        /// <summary>
        /// Loads the object from the application's active form but clears the data sources on
        /// businessObjectInfo.CurrentForm. If CanDelete returns false, the delete is cancelled with
        /// ErrorDescription. The object stays in tempResourceUdo for OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            tempResourceUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource);
            try
            {
                form.Freeze(true);
                tempResourceUdo.LoadFromForm(form);

                if (!tempResourceUdo.CanDelete())
                {
                    SetBubbleEvent(false, tempResourceUdo.ErrorDescription);
                }
                else
                {
                    try
                    {
                        var locForm = businessObjectInfo.CurrentForm;
                        locForm.DataSources.UserDataSources.Item("GrpNameDS").ValueEx = string.Empty;
                        locForm.DataSources.UserDataSources.Item("ORCL_DbCod").ValueEx = string.Empty;
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Depends on tempResourceUdo from OnFormDataDeleteBefore; errors are logged and shown, not
        /// rethrown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempResourceUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IResource obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
            obj.LoadFromForm(form);
            // Outside view mode, the code box and type combo are editable only when CanDelete is
            // true, so a resource that cannot be deleted keeps its code and type locked.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
                if (!obj.CanDelete())
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    form.Items.Item("RscTpCbx").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    form.Items.Item("RscTpCbx").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            ResourceEventHandler.SetSubcontractingControls(businessObjectInfo.CurrentForm, false, false);
            obj.LoadToFormAfterLoad(form);
            // Outside view mode, the mode is set to OK after LoadToFormAfterLoad has written to
            // the form, and cyccap is enabled only when U_HasCycles is Yes.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                form.Items.Item("cyccap").Enabled = obj.U_HasCycles == YesNoType.Yes;
            }

            // The lToCodCol column of rscLToMtx is editable only for Machine resources.
            if (obj.U_RscType == ResourceType.Machine)
            {
                (form.Items.Item("rscLToMtx").Specific as Matrix).Columns.Item("lToCodCol").Editable = true;
            }
            else
            {
                (form.Items.Item("rscLToMtx").Specific as Matrix).Columns.Item("lToCodCol").Editable = false;
            }
            // Errors from enabling the planning information columns are ignored, so the rest of
            // the load still finishes.
            try
            {
                ResourceFormTools.EnablePlanningInformationColumns(form, obj, false);
            }
            catch (Exception)
            {

            }
            // With a single action, Parallel.Invoke runs it and waits for it to end. The combo is
            // cleared first so repeated loads do not add the account values twice.
            Parallel.Invoke(() =>
            {
                ComboBox comboBox = form.Items.Item("RscAcctBox").Specific as ComboBox;
                ClearComboBox(comboBox);
                GetResourceAccounts(comboBox);
            });
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_Resource are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Resource";
        }

        /// <summary>
        /// The count is read once before the loop because each removal shrinks the list, and index
        /// 0 is removed each time because the remaining values shift down; with 3 values, index 0
        /// is removed three times and the list ends empty.
        /// </summary>
        private void ClearComboBox(ComboBox comboBox)
        {
            if (comboBox.ValidValues.Count > 0)
            {
                int v = comboBox.ValidValues.Count;
                for (int i = 0; i < v; i++)
                {
                    comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
                }
            }
        }
        protected void GetResourceAccounts(ComboBox comboBox)
        {
            try
            {
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_ORAC";
                qm.SetSimpleResultFields("Code", "Name");

                // The using block disposes the recordset once every row has been read.
                using (CTRecordset codeRecordSet = qm.ExecuteSimpleParameters())
                {
                    string noAccountString = Translation.GetTranslatedMessage("DORBEFEN_ResourceAccountingNoPosting");
                    comboBox.ValidValues.Add(string.Empty, noAccountString);
                    while (!codeRecordSet.EoF)
                    {
                        string value = codeRecordSet.Fields.Item("Code").Value.ToString();
                        string description = codeRecordSet.Fields.Item("Name").Value.ToString();
                        comboBox.ValidValues.Add(value, description);
                        codeRecordSet.MoveNext();
                    }
                }
                // Description-only expansion makes the combo show account names rather than codes.
                comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
