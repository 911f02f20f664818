/*
 * Handles data events of the DORBEFEN_Routing form: before add or update it copies three form
 * DataTables into the routing child DBDataSources, loads a new routing UDO from the form and
 * cancels the action if the UDO rejects it. After add, delete and load it runs UDO follow-up work
 * and clears the operation code combo box. The class-level tmpForm and tmpRtgUdo carry state
 * between handlers, so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run first.
 * Forms are frozen during the work, and on a successful update the form stays frozen until the
 * after-update handler releases it.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Any failure here calls SetBubbleEvent(false, message), which stops the add and reports
        /// the text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = businessObjectInfo.CurrentForm;
            // The finally block unfreezes the form on every path, including a cancelled add.
            tmpForm.Freeze(true);
            try
            {
                // An empty code gives a fresh routing UDO, which is filled from the form further
                // down.
                API.Documents.Routing.IRouting tmpRtgUDO = Factory.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as API.Documents.Routing.IRouting;
                DBDataSource tmpDBDataSource;
                List<string> columnList;
                // Each of the three copies sends one DataTable to one child table with its own
                // column list: OprRPrDT goes to RTG4, OprRscDT to RTG3 and OprPrpDT to RTG2.
                var dataTable = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                tmpDBDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                columnList = new List<string>{ "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                // All copies run before LoadFromForm, so the data sources already hold the table
                // rows when the UDO is loaded from the form.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, tmpDBDataSource, columnList);
                var oprRscDataTable = tmpForm.DataSources.DataTables.Item("OprRscDT");
                tmpDBDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                columnList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDataTable, tmpDBDataSource, columnList);
                var oprPrpDataTable = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                tmpDBDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                columnList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDataTable, tmpDBDataSource, columnList);
                (tmpRtgUDO as API.Core.UIUDOBean).LoadFromForm(tmpForm, true);
                // A false result cancels the add, using the UDO's ErrorDescription as the message.
                if (!(tmpRtgUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(tmpForm))
                {
                    this.SetBubbleEvent(false, ((API.Core.IUDOBean)tmpRtgUDO).ErrorDescription);
                }
            }
            catch (ResourceTimesNotValidException ex)
            {
                // This catch and the catches below it all cancel with the exception message, so
                // they act the same as the general catch.
                this.SetBubbleEvent(false, ex.Message);
            }
            catch (OperationResourceInvalidCycleValueException ocvEx)
            {
                this.SetBubbleEvent(false, ocvEx.Message);
            }
            catch (API.Core.UDOException udoEx)
            {
                this.SetBubbleEvent(false, udoEx.Message);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                tmpForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing here runs for a failed add except the final unfreeze.
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                // This assigns the shared field, so any UDO left by an earlier update is replaced.
                tmpRtgUdo = Factory.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as API.Documents.Routing.IRouting;
                try
                {
                    (tmpRtgUdo as API.Core.UIUDOBean).LoadFromForm(tmpForm);
                    // AfterAdd runs only if LoadToFormBeforeUpdate returns true. The add has
                    // already happened, so errors only go to the status bar.
                    if ((tmpRtgUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    {
                        (tmpRtgUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            // Runs even when the add failed, in which case the form was never frozen in this
            // handler.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Copies data the same way as OnFormDataAddBefore, but validates with
        /// LoadToFormBeforeUpdate and keeps the UDO in tmpRtgUdo for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                tmpRtgUdo = Factory.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as API.Documents.Routing.IRouting;
                DBDataSource tmpDBDataSource;
                List<string> columnList;
                var dataTable = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                tmpDBDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                columnList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, tmpDBDataSource, columnList);
                var oprRscDataTable = tmpForm.DataSources.DataTables.Item("OprRscDT");
                tmpDBDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                columnList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDataTable, tmpDBDataSource, columnList);
                var oprPrpDataTable = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                tmpDBDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                columnList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDataTable, tmpDBDataSource, columnList);
                (tmpRtgUdo as API.Core.UIUDOBean).LoadFromForm(tmpForm, true);
                if (!(tmpRtgUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                {
                    this.SetBubbleEvent(false, ((API.Core.IUDOBean)tmpRtgUdo).ErrorDescription);
                }
            }
            catch (ResourceTimesNotValidException ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            catch (OperationResourceInvalidCycleValueException ocvEx)
            {
                this.SetBubbleEvent(false, ocvEx.Message);
            }
            catch (Exception ex)
            {
                // Unexpected errors show the translated DORBEFEN_UpdateError text plus the
                // message, then cancel the update without a bubble message.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }
            finally
            {
                // The form is unfrozen only when the update was cancelled. Otherwise it stays
                // frozen until OnFormDataUpdateAfter calls Freeze(false).
                if (!GetBubbleEvent()) tmpForm.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the tmpRtgUdo stored by OnFormDataUpdateBefore and passes the update result to
        /// AfterUpdate.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                (tmpRtgUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            ((API.Core.UDOBean)(tmpRtgUdo as API.Documents.Routing.Routing)).LoadToForm(form);

            // If reading "Load" throws, the catch adds it as a short-number source of size 5 and
            // then sets it to "1". After the first time it already exists, so the try succeeds.
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            form.Freeze(false);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Builds a fresh UDO for the delete check, separate from the shared field.
            API.Documents.Routing.IRouting tmpRtgUDO = Factory.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing);
            try
            {
                form.Freeze(true);
                (tmpRtgUDO as API.Core.UIUDOBean).LoadFromForm(form);
                // CanDelete returning false cancels the delete with the UDO's ErrorDescription.
                if (!((API.Core.IUDOBean)tmpRtgUDO).CanDelete())
                    this.SetBubbleEvent(false, ((API.Core.IUDOBean)tmpRtgUDO).ErrorDescription);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The combo is cleared only after a successful delete.
            if (businessObjectInfo.ActionSuccess)
            {
                this.ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Each load builds its own UDO, reads the loaded record from the form, then applies
            // the after-load changes.
            var tmpRtgUDO = (Factory.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as API.Documents.Routing.IRouting);
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tmpRtgUDO as API.Core.UIUDOBean).LoadFromForm(form);
                (tmpRtgUDO as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch { throw; }
            finally
            {
                // A form left in update mode is set back to OK mode, so the loaded record appears
                // unchanged. This runs even when the load code threw.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events from forms of type DORBEFEN_Routing are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Empties the operation code combo and its bound user data source OprCdCbxDS. It looks the
        /// form up by UID, so it works from handlers that only have FormUID.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            ComboBox oprCbx = form.Items.Item("rtgOprCbx").Specific as ComboBox;

            // Removing index 0 works because the remaining values shift down. For example, three
            // values take three removals, and an empty list skips the loop.
            while (oprCbx.ValidValues.Count != 0)
            {
                oprCbx.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            // Clearing the bound source keeps the combo from showing a value that was just
            // removed.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = String.Empty;
        }
    }
}
