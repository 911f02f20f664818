/*
 * Handles the add, update, delete and load data events of forms whose type is DORBEFEN_Routing,
 * and hands validation and form refresh to a routing UDO object made by UdoFactoryClass. Before an
 * add or update, rows kept in three form data tables are copied into the matching DB data sources.
 * The UDO then reads the form, and a failed check or a thrown exception cancels the event through
 * SetBubbleEvent with a message. An update spans two calls: the before handler stores the form and
 * UDO in the class-level tmpForm and tmpRtgUdo and leaves the form frozen on success, and the
 * after handler reuses that UDO and unfreezes the form. After a successful add or delete, the
 * operation code combo box is emptied.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Documents.Routing.Helpers;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Events.Custom.Routing.WorkPlanCycleDragDrop;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        public RoutingDataEventHandler() : base()
        {
        }

        #region Add
        /// <summary>
        /// Runs before the add reaches the database; leaving the bubble event true lets the add go
        /// on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tmpForm = businessObjectInfo.CurrentForm;
            // The form stays frozen while the data sources are filled, and the finally block below
            // undoes it on every path.
            tmpForm.Freeze(true);
            try
            {
                // Each add gets a new UDO held in a local variable, so no state is kept for
                // OnFormDataAddAfter.
                IRouting tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                // The three copies move rows from OprRPrDT, OprRscDT and OprPrpDT into
                // @DORBEFEN_RTG4, RTG3 and RTG2, each with its own list of field names passed to
                // the copy helper. They happen before LoadFromForm so the UDO reads the copied
                // rows.
                DataTable dt = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource dbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> bindFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbDataSource, bindFields);

                dt = tmpForm.DataSources.DataTables.Item("OprRscDT");
                dbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                bindFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbDataSource, bindFields);

                dt = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                dbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                bindFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbDataSource, bindFields);

                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                // A false result cancels the add and shows the UDO's ErrorDescription.
                if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeAdd(tmpForm))
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);

            }
            catch (ResourceTimesNotValidException ex)
            {
                // Each catch block, down to the general one, cancels the add with the exception
                // text.
                SetBubbleEvent(false, ex.Message);
            }
            catch (OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (UDOException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing here on every path means a rejected add still leaves the form
                // responsive.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Refreshes the form and calls AfterAdd only when the add succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);

                // These assign the class-level tmpForm and tmpRtgUdo, replacing whatever an
                // earlier update had stored.
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);

                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                try
                {
                    (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                    // AfterAdd runs only when LoadToFormBeforeUpdate returns true, and it receives
                    // the success flag.
                    if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                        (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // The add has already been saved at this point, so errors are only shown in
                    // the status bar.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }

            // Runs on both outcomes; the form was frozen only on the success path.
            businessObjectInfo.CurrentForm.Freeze(false);
        }
        #endregion

        #region Update

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and UDO are stored in class members so that OnFormDataUpdateAfter can use
            // this same UDO.
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                DataTable dt = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource dbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> bindFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbDataSource, bindFields);

                dt = tmpForm.DataSources.DataTables.Item("OprRscDT");
                dbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                bindFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbDataSource, bindFields);

                dt = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                dbDataSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                bindFields = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbDataSource, bindFields);


                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                // A false result cancels the update with the UDO's ErrorDescription.
                if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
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
                // Unexpected failures get a translated update-error prefix in the status bar, and
                // the event is cancelled with no message of its own.
                ConnectionHolder.Application.StatusBar.SetText($"{CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form is unfrozen here only when the update is cancelled. On success it stays
                // frozen until OnFormDataUpdateAfter unfreezes it.
                if (!GetBubbleEvent())
                    businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Depends on tmpRtgUdo having been set by OnFormDataUpdateBefore. The local tmpForm hides
        /// the member of the same name.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tmpForm = businessObjectInfo.CurrentForm;
            try
            {
                (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // An AfterUpdate failure is only reported, so the form is still reloaded and
                // unfrozen below.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

            (tmpRtgUdo as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToForm(tmpForm);
            try
            {
                // Item throws when no "Load" data source exists yet. The catch then adds it as a
                // short number of size 5 and sets it to "1".
                tmpForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                tmpForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tmpForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }

            // Ends the freeze begun in OnFormDataUpdateBefore.
            tmpForm.Freeze(false);
        }

        #endregion

        #region Delete
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tmpForm = businessObjectInfo.CurrentForm;
            IRouting tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
            try
            {
                tmpForm.Freeze(true);
                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                // CanDelete returning false cancels the delete and shows the UDO's
                // ErrorDescription.
                if (!tmpRtgUdo.CanDelete())
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                tmpForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // Only a delete that succeeded clears the combo box.
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }
        #endregion

        #region Load
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, a new UDO reads the form and writes its values back through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            IRouting tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
            Form tmpForm = businessObjectInfo.CurrentForm;
            try
            {
                tmpForm.Freeze(true);
                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                (tmpRtgUdo as UIUDOBean).LoadToFormAfterLoad(tmpForm);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Writing values into the form can switch it to update mode. Setting OK mode makes
                // a freshly loaded record not appear edited, and this runs even when an exception
                // propagates.
                if (tmpForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    tmpForm.Mode = BoFormMode.fm_OK_MODE;

                tmpForm.Freeze(false);
            }
        }
        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this type are passed to the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        private void ResetOperationCodeComboBox(string formUid)
        {
            var oForm = ConnectionHolder.Application.Forms.Item(formUid);
            var oCombo = oForm.Items.Item("rtgOprCbx").Specific as ComboBox;

            // Removing index 0 again and again until the count is zero empties the list; when the
            // list is already empty the loop does not run.
            while (oCombo.ValidValues.Count != 0)
            {
                oCombo.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            // Clears the combo box's bound value, so no selection remains that points to a removed
            // entry.
            oForm.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
