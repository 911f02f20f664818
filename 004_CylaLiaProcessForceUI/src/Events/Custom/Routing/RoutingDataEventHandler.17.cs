/*
 * Handles data events for routing forms. Before an add or update it copies three helper data
 * tables into their database data sources, loads a routing document from the form, and cancels the
 * event with a message when checks fail or throw. After an add or update it runs the document's
 * follow-up logic; after a load it refreshes the form from the document; before a delete it asks
 * the document whether deletion is allowed. The update pair shares the fields tmpForm and
 * tmpRtgUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter, which reuses the
 * document built earlier.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using SAPbobsCOM;
using Condition = SAPbouiCOM.Condition;
using IForm = SAPbouiCOM.IForm;
using IMatrix = SAPbouiCOM.IMatrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {

        public RoutingDataEventHandler()
        {

        }

        /// <summary>
        /// Validates a new routing before it is saved. The three copy steps fill the RTG4, RTG3 and
        /// RTG2 data sources from the OprRPrDT, OprRscDT and OprPrpDT tables, using only the listed
        /// columns, before the document is loaded from the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            frm.Freeze(true);
            try
            {
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                var dt = frm.DataSources.DataTables.Item("OprRPrDT");
                var ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, ds, columns);

                dt = frm.DataSources.DataTables.Item("OprRscDT");
                ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, ds, columns);

                dt = frm.DataSources.DataTables.Item("OprPrpDT");
                ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, ds, columns);

                ((UIUDOBean)udo).LoadFromForm(frm, true);
                // A false result clears the bubble flag with the document's error description,
                // which stops the add in SAP Business One.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (ResourceTimesNotValidException resourceTimesError)
            {
                SetBubbleEvent(false, resourceTimesError.Message);
            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (UDOException uDoException)
            {
                SetBubbleEvent(false, uDoException.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so the form is never left frozen by this method.
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs only when the add succeeded, so errors here are only shown in the status bar; the
        /// record is already saved and the event cannot be cancelled.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                // The form and document are kept in the shared fields, replacing any left by an
                // earlier update.
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                try
                {
                    ((UIUDOBean)tmpRtgUdo).LoadFromForm(tmpForm);

                    // AfterAdd is called only when LoadToFormBeforeUpdate returns true.
                    if (((UIUDOBean)tmpRtgUdo).LoadToFormBeforeUpdate(tmpForm))
                    {
                        ((UIUDOBean)tmpRtgUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            // Runs even when the add failed and this method froze nothing.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Validates an edited routing before saving, in the same way as the add path, and keeps
        /// the document in tmpRtgUdo for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                // The same three table-to-data-source copies as in OnFormDataAddBefore, with the
                // same column lists.
                var dt = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var ds = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, ds, columns);

                dt = tmpForm.DataSources.DataTables.Item("OprRscDT");
                ds = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, ds, columns);

                dt = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                ds = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                columns = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, ds, columns);

                ((UIUDOBean)tmpRtgUdo).LoadFromForm(tmpForm, true);
                try
                {
                    if (!((UIUDOBean)tmpRtgUdo).LoadToFormBeforeUpdate(tmpForm))
                    {
                        SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                    }
                }
                catch (ResourceTimesNotValidException resourceTimesError)
                {
                    SetBubbleEvent(false, resourceTimesError.Message);
                }
                catch (OperationResourceInvalidCycleValueException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                catch (Exception ex)
                {
                    // Other errors are shown with the translated "DORBEFEN_UpdateError" prefix,
                    // and the update is cancelled without a separate bubble message.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // The form is unfrozen only when the update was cancelled. When the update
                    // goes ahead it stays frozen until OnFormDataUpdateAfter unfreezes it.
                    if (!GetBubbleEvent())
                    {
                        tmpForm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on tmpRtgUdo having been set by OnFormDataUpdateBefore for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                ((UIUDOBean)tmpRtgUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                // Failures in AfterUpdate are only reported; the form is still reloaded and
                // unfrozen below.
                ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            ((UDOBean)(tmpRtgUdo as API.Documents.Routing.Routing)).LoadToForm(form);
            try
            {
                // Sets the "Load" user data source to "1". If reading the source throws, it is
                // treated as missing and is created as a short number of size 5, then set.
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }

            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Checks before a delete whether the document allows it. When CanDelete returns false or
        /// anything throws, the delete is cancelled with a message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var udo = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
            try
            {

                form.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezes the form whether the check passed, failed or threw.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful delete, the operation code choices would point at a record that no
        /// longer exists, so they are cleared.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Loads a routing document from the freshly loaded form and lets it write its values back
        /// into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
            var form = businessObjectInfo.CurrentForm;
            try
            {

                form.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);
            }
            catch
            {
                // Errors are rethrown unchanged; the finally block still restores the mode and
                // unfreezes the form.
                throw;
            }
            finally
            {
                // Writing values into a loaded form can switch it to update mode. Resetting it to
                // OK mode stops the unchanged record from showing as modified.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only routing forms are handled, so every handler here can assume routing data
            // sources such as "@DORBEFEN_RTG2".."@DORBEFEN_RTG4" exist.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Empties the "rtgOprCbx" combo box by removing index 0 until Count reaches zero. With
        /// three values, it removes index 0 three times. It then blanks the bound "OprCdCbxDS"
        /// value so the combo box keeps no stale selection.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            var frm = ConnectionHolder.Application.Forms.Item(formUid);
            var cbx = frm.Items.Item("rtgOprCbx").Specific as SAPbouiCOM.ComboBox;
            while (cbx.ValidValues.Count != 0)
            {
                cbx.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            frm.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }

    }
}
