/*
 * Handles the add, update, delete and load data events of DORBEFEN_Resource forms. Before add,
 * update or delete it builds a new resource object from the form and validates it; a false result
 * or any caught exception cancels the action through SetBubbleEvent, passing the message along.
 * The object built in a "before" handler is kept in the shared tempResourceUdo field, and the
 * matching "after" handler calls AfterAdd, AfterUpdate or AfterDelete on it, so each after handler
 * relies on its before handler having run first. Update also keeps its form in tempForm for the
 * reload afterwards. After a load, it sets which fields can be edited, puts the form in OK mode
 * and refills the account combo box.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UserDefinedObject;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.Resource;
using SAPbouiCOM;
using System.Threading.Tasks;
using ModifiedDataObjectEventFlags = CylaLia.Core.UI.Events.ModifiedDataObjectEventFlags;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    internal partial class ResourceDataEventHandler : ApplicationDataEvent
    {
        public ResourceDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Freezing stops redraws while the form is read and written; the finally block
            // unfreezes it even when validation throws.
            form.Freeze(true);

            // A new empty resource replaces any object left from an earlier event, and
            // OnFormDataAddAfter reads this same field.
            tempResourceUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;

            try
            {
                (tempResourceUdo as UIUDOBean).LoadFromForm(form, true);
                // The boolean from LoadToFormBeforeAdd decides whether the add goes ahead; false
                // cancels it.
                SetBubbleEvent((tempResourceUdo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (ResourceTimesNotValidException ex)
            {
                // The two validation exceptions are handled the same way as the general catch: the
                // add is cancelled and the exception message is passed on.
                SetBubbleEvent(false, ex.Message);
            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Errors from AfterAdd are logged and shown, but the form reset below still runs.
            try
            {
                (tempResourceUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
            }

            try
            {
                (form.Items.Item("hasCyc").Specific as CheckBox).Checked = false;
                form.Items.Item("cyccap").Enabled = false;
            }
            catch (Exception)
            {
            }

            try
            {
                // Both user data sources are emptied so their values do not carry over to the next
                // entry; an error here is not caught and leaves the method after the finally
                // block.
                form.DataSources.UserDataSources.Item("GrpNameDS").ValueEx = string.Empty;
                form.DataSources.UserDataSources.Item("ORCL_DbCod").ValueEx = string.Empty;
            }
            finally
            {
                form.Freeze(false);
            }
            // Not reached if clearing the data sources throws.
            ResourceEventHandler.SetSubcontractingControls(businessObjectInfo.CurrentForm, false, false, false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in a field so that OnFormDataUpdateAfter can reload the saved
            // object into it.
            tempForm = businessObjectInfo.CurrentForm;

            // The object is created, loaded and given its resource group before the try block, so
            // exceptions from these steps are not turned into a cancellation by the catches below.
            tempResourceUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;

            (tempResourceUdo as UIUDOBean).LoadFromForm(tempForm, true);
            (tempResourceUdo as API.Documents.Resource.Resource).CorrectResourceGroup(tempForm);
            try
            {
                // A false result cancels the update, using the object's ErrorDescription as the
                // message.
                if (!(tempResourceUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, tempResourceUdo.ErrorDescription);
            }
            catch (UDOException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (ResourceTimesNotValidException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempResourceUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempResourceUdo as UIUDOBean).LoadToForm(tempForm);
                try
                {
                    // If the "Load" data source is missing, Item throws; the catch then adds it as
                    // a short number of size 5 and sets the same value.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
                catch
                {
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            // Runs outside the try block, so the form is unfrozen even when AfterUpdate or
            // LoadToForm fails.
            tempForm.Freeze(false);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The object is read from the application's active form, while the data sources
            // cleared below belong to businessObjectInfo.CurrentForm.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            tempResourceUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;

            try
            {
                form.Freeze(true);
                (tempResourceUdo as UIUDOBean).LoadFromForm(form);
                // If CanDelete is false, the delete is cancelled with ErrorDescription. Otherwise
                // the two data sources are emptied, and errors from that are ignored.
                if (!tempResourceUdo.CanDelete())
                    SetBubbleEvent(false, tempResourceUdo.ErrorDescription);
                else
                {
                    try
                    {
                        var frm = businessObjectInfo.CurrentForm;
                        frm.DataSources.UserDataSources.Item("GrpNameDS").ValueEx = string.Empty;
                        frm.DataSources.UserDataSources.Item("ORCL_DbCod").ValueEx = string.Empty;
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, for example in LoadFromForm, also cancels the delete.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the object stored by OnFormDataDeleteBefore; errors are only logged and shown.
            try
            {
                (tempResourceUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // A local resource is used here, so the shared tempResourceUdo field is left
            // unchanged.
            IResource resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResource;
            (resource as UIUDOBean).LoadFromForm(form);
            // In view mode the editable state of the code and type fields is not changed.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // A resource that cannot be deleted gets its code box and type combo made
                // non-editable for mode value 1; a deletable one gets them made editable again.
                if (!(resource as IUDOBean).CanDelete())
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    form.Items.Item("RscTpCbx").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    form.Items.Item("RscTpCbx").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }

            // Calls the two-flag form, unlike the three-flag call after an add.
            ResourceEventHandler.SetSubcontractingControls(businessObjectInfo.CurrentForm, false, false);

            (resource as UIUDOBean).LoadToFormAfterLoad(form);
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // OK mode is set after LoadToFormAfterLoad has written its values; cyccap is
                // enabled only when U_HasCycles is Yes.
                form.Mode = BoFormMode.fm_OK_MODE;
                form.Items.Item("cyccap").Enabled = resource.U_HasCycles == YesNoType.Yes ? true : false;
            }
            // The lToCodCol matrix column is editable only for the WorkerGang resource type.
            if (resource.U_RscType == ResourceType.WorkerGang)
                (form.Items.Item("rscLToMtx").Specific as Matrix).Columns.Item("lToCodCol").Editable = true;
            else
                (form.Items.Item("rscLToMtx").Specific as Matrix).Columns.Item("lToCodCol").Editable = false;
            try
            {
                // Errors while enabling the planning columns are ignored.
                ResourceFormTools.EnablePlanningInformationColumns(form, resource, false);
            }
            catch { }
            // Parallel.Invoke with one delegate waits for it to finish, so the combo box is filled
            // before the method returns; an exception thrown inside reaches the caller wrapped in
            // an AggregateException.
            Parallel.Invoke(() =>
            {
                ComboBox comboBox = form.Items.Item("RscAcctBox").Specific as ComboBox;

                // The list is cleared first so that repeated loads do not build up duplicate
                // entries.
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

        void ClearComboBox(ComboBox comboBox)
        {
            // The count is read once, and each pass removes index 0; for example, 3 values lead to
            // three removals of the first entry, leaving the list empty.
            var count = comboBox.ValidValues.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    comboBox.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
                }
            }
        }


        protected void GetResourceAccounts(ComboBox comboBox)
        {
            try
            {
                QueryManager queryManager = new QueryManager();
                // Reads Code and Name from the @DORBEFEN_ORAC table with no filter parameters.
                queryManager.SimpleTableName = "@DORBEFEN_ORAC";
                queryManager.SetSimpleResultFields("Code", "Name");
                using (CTRecordset rs = queryManager.ExecuteSimpleParameters(""))
                {
                    string blankValue = Translation.GetTranslatedMessage("DORBEFEN_ResourceAccountingNoPosting");
                    // A blank code with translated text is added first, followed by one entry per
                    // record in recordset order.
                    comboBox.ValidValues.Add("", blankValue);
                    while (!rs.EoF)
                    {
                        string code = rs.Fields.Item("Code").Value.ToString();
                        string name = rs.Fields.Item("Name").Value.ToString();
                        comboBox.ValidValues.Add(code, name);
                        rs.MoveNext();
                    }
                }
                // The combo box shows only descriptions, not codes.
                comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}
