/*
 * Handles the SAP Business One data events (add, update, delete, load) of forms whose type is
 * "DORBEFEN_Routing", keeping a routing business object in step with the form. Before an add or
 * update, rows held in three form DataTables are copied into their DBDataSources; a routing object
 * is then built from the form and checked, and a failed check cancels the event through
 * SetBubbleEvent(false, message). The update handlers share the tmpForm and tmpRtgUdo fields: the
 * before handler fills them and leaves the form frozen when the update goes ahead, and the after
 * handler uses that same object and unfreezes. A "Load" user data source is set to "0" before a
 * load and "1" after an update, and is created the first time it is missing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Routing;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [LogExceptions]
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Cancels the add when the routing data read from the form fails the object's pre-add
        /// check.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // The finally block unfreezes the form on every path, including a cancelled add or an
            // exception.
            form.Freeze(true);
            try
            {
                // A new routing object is made for each add and is not kept in a field, unlike on
                // the update path.
                IRouting routing = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                // Rows are copied into the resource-preparation (RTG4), resource (RTG3) and
                // operation-preparation (RTG2) sources before LoadFromForm, so the object reads
                // them. Only the listed columns are copied.
                DataTable oprRPrpDataTable = form.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource routingOperationResourcePreperation = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrpDataTable, routingOperationResourcePreperation, columns);

                DataTable oprRscDataTable = form.DataSources.DataTables.Item("OprRscDT");
                DBDataSource routingOperationResource = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> columns1 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDataTable, routingOperationResource, columns1);

                DataTable oprPrpDataTable = form.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource routingOperationPreperation = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> columns2 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDataTable, routingOperationPreperation, columns2);

                (routing as API.Core.UIUDOBean).LoadFromForm(form);

                // A false result cancels the add with the object's ErrorDescription; a true result
                // lets the add go on.
                if (!(routing as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, routing.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (API.Documents.BillOfMaterials.ResourceTimesNotValidException ee)
            {
                // The specific exception types are caught before UDOException and Exception. Every
                // branch cancels the add and shows the exception message.
                SetBubbleEvent(false, ee.Message);
            }
            catch (API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException ee)
            {
                this.SetBubbleEvent(false, ee.Message);
            }
            catch (API.Core.UDOException ee)
            {
                SetBubbleEvent(false, ee.Message);
            }
            catch (System.Exception ee)
            {
                SetBubbleEvent(false, ee.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs only for a successful add; the form is then reloaded into a new routing object,
        /// which also replaces tmpForm and tmpRtgUdo.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                this.tmpForm = businessObjectInfo.CurrentForm;
                this.tmpForm.Freeze(true);
                this.tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                try
                {
                    (this.tmpRtgUdo as API.Core.UIUDOBean).LoadFromForm(this.tmpForm);

                    // AfterAdd is called only when LoadToFormBeforeUpdate returns true.
                    if ((this.tmpRtgUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(this.tmpForm))
                        (this.tmpRtgUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    // The add has already happened, so errors are only shown on the status bar and
                    // nothing is cancelled.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            // Runs even when the add failed, although the form is only frozen on the success path.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Fills tmpForm and tmpRtgUdo, which OnFormDataUpdateAfter needs, so that handler depends
        /// on this one having run first.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.tmpForm = businessObjectInfo.CurrentForm;

            this.tmpForm.Freeze(true);
            try
            {
                this.tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;

                DataTable oprRPrDataTable = this.tmpForm.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource routingOperationResourcePreparation = this.tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDataTable, routingOperationResourcePreparation, columns);

                DataTable oprRsrdataTable = this.tmpForm.DataSources.DataTables.Item("OprRscDT");
                DBDataSource routingOperationResource = this.tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> columns1 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRsrdataTable, routingOperationResource, columns1);

                DataTable oprPrpdataTable = this.tmpForm.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource routingOperationPreperation = this.tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> columns2 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpdataTable, routingOperationPreperation, columns2);

                (this.tmpRtgUdo as API.Core.UIUDOBean).LoadFromForm(this.tmpForm);
                // A false result cancels the update with the object's ErrorDescription; on true
                // the bubble event is left as it was.
                if (!(this.tmpRtgUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(this.tmpForm))
                    SetBubbleEvent(false, this.tmpRtgUdo.ErrorDescription);
            }
            catch (API.Documents.BillOfMaterials.ResourceTimesNotValidException ee)
            {
                SetBubbleEvent(false, ee.Message);
            }
            catch (API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException ee)
            {
                SetBubbleEvent(false, ee.Message);
            }
            catch (System.Exception ex)
            {
                // Any other error is shown on the status bar with a translated prefix and the
                // update is cancelled without a message.
                ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError") + ": " + ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form stays frozen only when the update goes ahead; OnFormDataUpdateAfter
                // then unfreezes it at its end.
                if (!GetBubbleEvent())
                    this.tmpForm.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the tmpRtgUdo object made in OnFormDataUpdateBefore and passes it the update
        /// result.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                (this.tmpRtgUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                // Errors from AfterUpdate go to the status bar, and the form is still refreshed
                // from the object afterwards.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

            (this.tmpRtgUdo as API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(form);

            // Item throws when "Load" does not exist yet; the catch then adds it as a short number
            // of size 5 and sets it.
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            // Ends the freeze that OnFormDataUpdateBefore left in place.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Cancels the delete when the routing object built from the form reports that it cannot be
        /// deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            // Created outside the try block, so an exception from the factory is not turned into a
            // cancelled delete here.
            IRouting routing = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing);

            try
            {
                form.Freeze(true);
                (routing as API.Core.UIUDOBean).LoadFromForm(form);

                if (!routing.CanDelete())
                    SetBubbleEvent(false, routing.ErrorDescription);
            }
            catch (System.Exception ee)
            {
                SetBubbleEvent(false, ee.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful delete, the operation-code combo box is emptied so none of the
        /// removed routing's values remain.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
        }

        /// <summary>
        /// Sets the "Load" flag to "0" before a record loads, creating the data source if it is
        /// missing.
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
        /// Builds a routing object from the loaded record and writes it back to the form. There is
        /// no catch block, so exceptions propagate once the finally block has unfreezes the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IRouting routing = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                (routing as API.Core.UIUDOBean).LoadFromForm(form);
                (routing as API.Core.UIUDOBean).LoadToForm(form);

                // Outside view mode, the form is set to OK mode. rtgCodBox is made not editable
                // for the mode value 1 when the routing cannot be deleted, and editable when it
                // can.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    if (!routing.CanDelete())
                        form.Items.Item("rtgCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("rtgCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Accepts only events whose FormTypeEx equals "DORBEFEN_Routing".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Finds the form by its UID, removes every valid value from the "rtgOprCbx" combo box and
        /// clears its bound user data source.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            var comboBox = (form.Items.Item("rtgOprCbx").Specific as ComboBox);

            // Always removes index 0, because the remaining values shift down after each removal.
            // With three values, the loop runs three times.
            while (comboBox.ValidValues.Count > 0)
                comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);

            // Clears the stored selection so it cannot point to a value that no longer exists.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
