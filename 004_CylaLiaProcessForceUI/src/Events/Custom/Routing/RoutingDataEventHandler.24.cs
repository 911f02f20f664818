/*
 * Validates and saves routing documents around the add, update, delete and load data events of
 * form type DORBEFEN_Routing, the only type HandleEvent accepts. Before add and update, three grid
 * DataTables are copied into the RTG4, RTG3 and RTG2 DBDataSources. A routing object from
 * UdoFactoryClass then reads the form and checks it, cancelling the event with a message on
 * failure. Update spans two events through tmpForm and tmpRtgUdo: the before handler fills them
 * and leaves the form frozen on success, and the after handler reuses them and unfreezes. A Load
 * user data source is set to 0 before a load and 1 after an update.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using Exception = System.Exception;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        public RoutingDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var vForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataTable oprPrpDt;
            SAPbouiCOM.DataTable oprRscDt;
            SAPbouiCOM.DataTable oprRPrDt;

            // The freeze is undone in the finally block, so every exit path, including the returns
            // inside the catches, unfreezes the form.
            vForm.Freeze(true);
            try
            {
                var Rtg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                //table 4 of routing
                oprRPrDt = vForm.DataSources.DataTables.Item("OprRPrDT");

                SAPbouiCOM.DBDataSource rtgPropertyDatasource = vForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");

                // table 3
                oprRscDt = vForm.DataSources.DataTables.Item("OprRscDT");

                SAPbouiCOM.DBDataSource rtgResourceDataDataSource = vForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");

                // table 2
                oprPrpDt = vForm.DataSources.DataTables.Item("OprPrpDT");

                SAPbouiCOM.DBDataSource rtgOprDatasource = vForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");


                // Field lists handed to CopyDataTableToDBDataSource, one per child table. The
                // resource-property and resource lists share the routing, operation and operation
                // resource code fields and differ in the last one; the operation property list has
                // no resource code.
                List<string> OPRRPRFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                List<string> OprRscFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                List<string> OprPrpFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };

                // The copies run before LoadFromForm, so the DBDataSources already hold the grid
                // contents when the routing object reads the form.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDt, rtgPropertyDatasource, OPRRPRFields);
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDt, rtgResourceDataDataSource, OprRscFields);
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDt, rtgOprDatasource, OprPrpFields);

                (Rtg as UIUDOBean).LoadFromForm(vForm);
                // A false result cancels the add with the object's ErrorDescription; on success
                // the add is explicitly allowed to proceed.
                if (!(Rtg as UIUDOBean).LoadToFormBeforeAdd(vForm))
                {
                    SetBubbleEvent(false, Rtg.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
            }
            catch (ResourceTimesNotValidException exp)
            {
                // Each catch cancels the add with the exception message; the specific catches act
                // the same as the general one.
                SetBubbleEvent(false, exp.Message);
                return;
            }
            catch (OperationResourceInvalidCycleValueException exp)
            {
                SetBubbleEvent(false, exp.Message);
                return;
            }
            catch (UDOException exp)
            {
                SetBubbleEvent(false, exp.Message);
                return;
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                vForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // The combo box reset and the after-add step run only when the add succeeded, while
            // the form is unfrozen either way.
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);

                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                // A fresh routing object is stored in tmpRtgUdo, replacing any object left from an
                // earlier event.
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                try
                {
                    (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                    // AfterAdd runs only if LoadToFormBeforeUpdate accepts the form. Errors here
                    // go to the status bar instead of cancelling, because this runs after a
                    // successful add.
                    if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                        (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception exp)
                {
                    ConnectionHolder.Application.StatusBar.SetText(exp.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            businessObjectInfo.CurrentForm.Freeze(false);
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // tmpForm and tmpRtgUdo are kept for OnFormDataUpdateAfter, which reuses this object
            // and unfreezes this form.
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                // table 4
                SAPbouiCOM.DataTable oprRPrdt = tmpForm.DataSources.DataTables.Item("OprRPrDT");

                SAPbouiCOM.DBDataSource rtgPropertyDatasource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");

                // table 3
                SAPbouiCOM.DataTable oprRscdt = tmpForm.DataSources.DataTables.Item("OprRscDT");

                SAPbouiCOM.DBDataSource rtgResourceDataDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");

                // table 2
                SAPbouiCOM.DataTable oprPrpdt = tmpForm.DataSources.DataTables.Item("OprPrpDT");

                SAPbouiCOM.DBDataSource rtgOprDatasource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");


                // Same field lists and copy order as in OnFormDataAddBefore.
                List<string> OPRRPRFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                List<string> OprRscFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                List<string> OprPrpFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrdt, rtgPropertyDatasource, OPRRPRFields);
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscdt, rtgResourceDataDataSource, OprRscFields);
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpdt, rtgOprDatasource, OprPrpFields);

                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                // Unlike the add path, success sets no bubble value here; the event is only
                // cancelled on failure.
                if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
            }
            catch (ResourceTimesNotValidException exp)
            {
                SetBubbleEvent(false, exp.Message);
            }

            catch (OperationResourceInvalidCycleValueException exp)
            {
                SetBubbleEvent(false, exp.Message);
            }
            catch (Exception exp)
            {
                // Unexpected errors get a translated update-error prefix on the status bar, and
                // the cancel itself carries no message.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exp.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form is unfrozen here only when the update was cancelled. On success it
                // stays frozen until OnFormDataUpdateAfter.
                if (!GetBubbleEvent())
                    tmpForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form vForm = businessObjectInfo.CurrentForm;

            // Reuses the object stored by OnFormDataUpdateBefore. An AfterUpdate error is shown,
            // but the reload into the form still runs.
            try
            {
                (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exp)
            {
                ConnectionHolder.Application.StatusBar.SetText(exp.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

            (tmpRtgUdo as API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(vForm);
            try
            {
                // Sets the Load flag to 1 after the reload. If the user data source does not
                // exist, Item throws, and the catch adds it as a short number before setting it.
                vForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                vForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                vForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }

            vForm.Freeze(false);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var vForm = businessObjectInfo.CurrentForm;
            IRouting vUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
            try
            {
                vForm.Freeze(true);
                (vUdo as UIUDOBean).LoadFromForm(vForm);
                // CanDelete decides whether the delete proceeds; a refusal cancels it with the
                // object's ErrorDescription.
                if (!(vUdo.CanDelete()))
                {
                    SetBubbleEvent(false, vUdo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                vForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only a successful delete clears the operation code combo box.
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form vForm = businessObjectInfo.CurrentForm;
            try
            {
                // Marks a load in progress with 0, creating the Load data source on first use in
                // the same way as OnFormDataUpdateAfter.
                vForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                vForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                vForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form vForm = businessObjectInfo.CurrentForm;
            try
            {
                vForm.Freeze(true);
                IRouting vRtg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                (vRtg as UIUDOBean).LoadFromForm(vForm);
                (vRtg as UIUDOBean).LoadToForm(vForm);
                // Outside view mode the form is put in OK mode. The routing code box is then
                // editable in OK mode only when the loaded routing can be deleted.
                if (vForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    vForm.Mode = BoFormMode.fm_OK_MODE;
                    if (!vRtg.CanDelete())
                    {
                        vForm.Items.Item("rtgCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        vForm.Items.Item("rtgCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_True);
                    }
                }
            }
            finally
            {
                vForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits every handler in this class to the routing form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        private void ResetOperationCodeComboBox(string formUid)
        {
            SAPbouiCOM.Form vForm = ConnectionHolder.Application.Forms.Item(formUid);
            SAPbouiCOM.ComboBox operationCodeComboBox = vForm.Items.Item("rtgOprCbx").Specific as SAPbouiCOM.ComboBox;

            // Removing index 0 until the count reaches 0 empties the list whatever its size; an
            // already empty list skips the loop.
            while (operationCodeComboBox.ValidValues.Count != 0)
            {
                operationCodeComboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            // Also clears the value bound to the combo box, so no stale operation code stays
            // selected.
            vForm.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
