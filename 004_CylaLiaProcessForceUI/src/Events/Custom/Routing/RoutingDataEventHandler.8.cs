/*
 * Handles the data events of routing forms, limited by HandleEvent to one form type. Before an add
 * or update, it copies three DataTables into child DBDataSources and builds a routing UDO from the
 * form. It then asks the UDO to validate, cancelling the event with the error text if that fails.
 * After an add or update, it runs the UDO's after hooks and reloads the form. The fields tmpForm
 * and tmpRtgUdo carry state between handlers: OnFormDataUpdateAfter uses the UDO and the freeze
 * left by OnFormDataUpdateBefore or OnFormDataAddAfter.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Events.Custom.Routing;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Handles data events for routing forms; HandleEvent limits it to forms whose FormTypeEx
        /// is "DORBEFEN_Routing".
        /// </summary>
        public RoutingDataEventHandler() : base()
        {
        }

        /// <summary>
        /// The three copies run before LoadFromForm, so the UDO is built only after each
        /// DBDataSource has been filled from its DataTable.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The form stays frozen for the whole add check, and the finally block unfreezes it on
            // every path.
            form.Freeze(true);
            try
            {
                IRouting udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RTG) as IRouting;

                SAPbouiCOM.DataTable oprRPrDt = form.DataSources.DataTables.Item("OprRPrDT");
                SAPbouiCOM.DBDataSource oprRPrDs = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // Only the listed columns are passed to CopyDataTableToDBDataSource; the RTG3 and
                // RTG2 copies below use their own lists.
                List<string> oprRPrColumns = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDt, oprRPrDs, oprRPrColumns);

                SAPbouiCOM.DataTable oprRscDt = form.DataSources.DataTables.Item("OprRscDT");
                SAPbouiCOM.DBDataSource oprRscDs = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> oprRscColumns = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDt, oprRscDs, oprRscColumns);

                SAPbouiCOM.DataTable oprPrpDt = form.DataSources.DataTables.Item("OprPrpDT");
                SAPbouiCOM.DBDataSource oprPrpDs = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> oprPrpColumns = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDt, oprPrpDs, oprPrpColumns);

                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add through
                // SetBubbleEvent(false, ...) and passes on the UDO's ErrorDescription.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (API.Documents.BillOfMaterials.ResourceTimesNotValidException ex)
            {
                // Every catch here cancels the add with the exception message, so the specific
                // exception types are handled the same way as the general one.
                SetBubbleEvent(false, ex.Message);
            }
            catch (API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (API.Core.UDOException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (System.Exception ex)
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
            // The after-add work runs only if the add succeeded; otherwise the method just
            // unfreezes the form.
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                // Storing the form and UDO in fields lets OnFormDataUpdateAfter reach them later.
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RTG) as IRouting;
                try
                {
                    (tmpRtgUdo as API.Core.UIUDOBean).LoadFromForm(tmpForm);
                    // AfterAdd runs only when LoadToFormBeforeUpdate returns true.
                    if ((tmpRtgUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                        (tmpRtgUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);                    
                }
                catch (System.Exception ex)
                {                    
                    // The add has already happened at this point, so an error is only shown on the
                    // status bar and nothing is cancelled.
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }            
            // Runs whether or not the add succeeded, which balances the Freeze(true) made in the
            // success branch.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // OnFormDataUpdateAfter reads tmpForm and tmpRtgUdo, so these must be set here for
            // each update.
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            // The same three table copies as in OnFormDataAddBefore, done before LoadFromForm for
            // the same reason.
            try
            {
                tmpRtgUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RTG) as IRouting;
                SAPbouiCOM.DataTable oprRPrDt = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                SAPbouiCOM.DBDataSource oprRPrDs = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> oprRPrColumns = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDt, oprRPrDs, oprRPrColumns);

                SAPbouiCOM.DataTable oprRscDt = tmpForm.DataSources.DataTables.Item("OprRscDT");
                SAPbouiCOM.DBDataSource oprRscDs = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> oprRscColumns = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDt, oprRscDs, oprRscColumns);

                SAPbouiCOM.DataTable oprPrpDt = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                SAPbouiCOM.DBDataSource oprPrpDs = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> oprPrpColumns = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDt, oprPrpDs, oprPrpColumns);
                (tmpRtgUdo as API.Core.UIUDOBean).LoadFromForm(tmpForm, true);
                // A false result from LoadToFormBeforeUpdate cancels the update with the UDO's
                // ErrorDescription.
                if (!(tmpRtgUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                {
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
            }
            catch (API.Documents.BillOfMaterials.ResourceTimesNotValidException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            catch (System.Exception ex)
            {
                // Unlike the add path, a general error gets a translated "DORBEFEN_UpdateError"
                // prefix on the status bar before the update is cancelled.
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form is unfrozen here only when the update was cancelled. When the update
                // goes ahead, it stays frozen until OnFormDataUpdateAfter calls Freeze(false).
                if (!GetBubbleEvent())
                {
                    tmpForm.Freeze(false);
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {            
            // Uses the tmpRtgUdo built in OnFormDataUpdateBefore and calls AfterUpdate with the
            // action's success flag.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                (tmpRtgUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch(System.Exception ex)
            {
                // A failure in AfterUpdate is shown on the status bar, and the form is still
                // reloaded below.
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }

            (tmpRtgUdo as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToForm(form);
            // Sets the "Load" user data source to "1". If Item throws, for example because the
            // source does not exist yet, the source is added as a short number of size 5 and then
            // set.
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }

            // Ends the freeze that OnFormDataUpdateBefore left in place when the update went
            // ahead.
            form.Freeze(false);
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IRouting udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RTG);
            try
            {
                // The freeze starts inside the try block, and the finally block ends it even when
                // LoadFromForm or CanDelete throws.
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // If CanDelete returns false, the delete is cancelled with the UDO's
                // ErrorDescription; any exception cancels it with the exception's message.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The operation code combo box is cleared only after a successful delete.
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a record loads, the UDO reads the form and then writes its load-time state
            // back into it.
            IRouting udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.RTG) as IRouting;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
           
            try
            {
                form.Freeze(true);
                
                (udo as API.Core.UIUDOBean).LoadFromForm(form);

                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
               
            }
            catch
            {
                // The bare throw passes the exception on unchanged, and the finally block still
                // restores the mode and unfreezes the form.
                throw;
            }
            finally
            {
                // Writing values during the load can leave the form in update mode. Switching it
                // to OK mode keeps a freshly loaded record from showing as changed.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }

        override public bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx is exactly "DORBEFEN_Routing".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Empties the "rtgOprCbx" combo box on the form found by its UID and clears the user data
        /// source named "OprCdCbxDS".
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            var form = Core.Connection.ConnectionHolder.Application.Forms.Item(formUid);                              

            SAPbouiCOM.ComboBox oprCdCbx = form.Items.Item("rtgOprCbx").Specific as SAPbouiCOM.ComboBox;

            // Index 0 is removed until the count reaches zero, since each removal shifts the rest
            // down. For example, with three values there are three removals, each at index 0.
            while (oprCdCbx.ValidValues.Count != 0)
            {
                oprCdCbx.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }

            // Clearing OprCdCbxDS removes the selection that referred to the removed values.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;                      
        }
    }
}
