/*
 * Handles add, update, delete and load data events for forms whose FormTypeEx is
 * "DORBEFEN_Routing", using a routing object from UdoFactoryClass that reads the form and checks
 * or finishes the record. Before add or update, three form data tables are first copied into their
 * matching DB data sources, then the object loads and validates; a false result or a caught
 * exception cancels the event through SetBubbleEvent(false, ...). The update handlers share the
 * fields tmpForm and tmpRtgUdo, so OnFormDataUpdateAfter works on the object that
 * OnFormDataUpdateBefore created and needs that call to have run first. The form is frozen during
 * each step, and in the update path the freeze is carried from the before event into the after
 * event.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        public RoutingDataEventHandler() : base() { }

        /// <summary>
        /// Runs before a new routing is added. The grid data goes into the DB data sources, the
        /// object checks the result, and a failure cancels the add with the object's error text or
        /// the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = businessObjectInfo.CurrentForm;
            sapForm.Freeze(true);
            try
            {
                IRouting tmpRtgUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Documents.Routing) as IRouting;
          
                // NEW COPY DataTable TO DBDataSource
                DataTable dt_OprDT = sapForm.DataSources.DataTables.Item("OprRPrDT");
                // The copies come before LoadFromForm so that the DB data sources already hold the
                // data table rows when the object reads the form.
                DBDataSource dbDs_OprDT = sapForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                // Only the named fields are passed to the copy. @DORBEFEN_RTG4 gets four,
                // @DORBEFEN_RTG3 gets four and @DORBEFEN_RTG2 gets three.
                System.Collections.Generic.List<string> OprDTDbFieldCollection = new System.Collections.Generic.List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt_OprDT, dbDs_OprDT, OprDTDbFieldCollection);

                DataTable dt_RscDT = sapForm.DataSources.DataTables.Item("OprRscDT");
                DBDataSource dbDs_RscDT = sapForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                System.Collections.Generic.List<string> RscDTDbFieldCollection = new System.Collections.Generic.List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt_RscDT, dbDs_RscDT, RscDTDbFieldCollection);

                DataTable dt_PrpDT = sapForm.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource dbDs_PrpDT = sapForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                System.Collections.Generic.List<string> PrpDTDbFieldCollection = new System.Collections.Generic.List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt_PrpDT, dbDs_PrpDT, PrpDTDbFieldCollection);

                (tmpRtgUDO as API.Core.UIUDOBean).LoadFromForm(sapForm, true);

                // LoadToFormBeforeAdd returns false when the routing is not valid, and the add is
                // then cancelled with the object's ErrorDescription.
                if (!(tmpRtgUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(sapForm))
                {
                    SetBubbleEvent(false, tmpRtgUDO.ErrorDescription);
                }
            }

            catch (API.Documents.BillOfMaterials.ResourceTimesNotValidException exc)
            {
                SetBubbleEvent(false, exc.Message);
            }

            catch (API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            catch (API.Core.UDOException exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            catch (System.Exception exc)
            {
                // All four catch blocks do the same thing, so any exception raised while preparing
                // or checking cancels the add and shows its message.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                // Runs whether the add went ahead, was refused or threw, so the form is never left
                // frozen by this handler.
                sapForm.Freeze(false);
            }


        }

        /// <summary>
        /// Runs after the add. Only a successful add clears the operation combo and reloads a new
        /// routing object from the saved form, and AfterAdd runs only when LoadToFormBeforeUpdate
        /// returns true.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                // This overwrites the shared tmpForm and tmpRtgUdo fields, which the update
                // handlers also use.
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Documents.Routing) as IRouting;

                try
                {
                    (tmpRtgUdo as API.Core.UIUDOBean).LoadFromForm(tmpForm);
                    if ((tmpRtgUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                    {
                        (tmpRtgUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                }
                catch (System.Exception exc)
                {
                    // The add has already happened by this point, so errors are only shown on the
                    // status bar and nothing is cancelled.
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }

            // This unfreeze also runs when ActionSuccess is false.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// Does the same copying and checking as the add path but calls LoadToFormBeforeUpdate, and
        /// it stores the object in tmpRtgUdo for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Documents.Routing) as IRouting;

                // NEW COPY DataTable TO DBDataSource
                DataTable dt_OprDT = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource dbDs_OprDT = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                System.Collections.Generic.List<string> OprDTDbFieldCollection = new System.Collections.Generic.List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt_OprDT, dbDs_OprDT, OprDTDbFieldCollection);

                DataTable dt_RscDT = tmpForm.DataSources.DataTables.Item("OprRscDT");
                DBDataSource dbDs_RscDT = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                System.Collections.Generic.List<string> RscDTDbFieldCollection = new System.Collections.Generic.List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt_RscDT, dbDs_RscDT, RscDTDbFieldCollection);

                DataTable dt_PrpDT = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource dbDs_PrpDT = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                System.Collections.Generic.List<string> PrpDTDbFieldCollection = new System.Collections.Generic.List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt_PrpDT, dbDs_PrpDT, PrpDTDbFieldCollection);

                (tmpRtgUdo as API.Core.UIUDOBean).LoadFromForm(tmpForm, true);
                if (!(tmpRtgUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                {
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
            }

            catch (API.Documents.BillOfMaterials.ResourceTimesNotValidException exc)
            {
                SetBubbleEvent(false, exc.Message);
            }

            catch (API.Documents.BillOfMaterials.OperationResourceInvalidCycleValueException exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            catch (System.Exception exc)
            {
                // Any other exception shows the translated "DORBEFEN_UpdateError" text followed by
                // the message, then cancels the update without passing a message to
                // SetBubbleEvent.
                ConnectionHolder.Application.StatusBar.SetText(
                string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exc.Message),
                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form is unfrozen here only when the update was cancelled. When it goes
                // ahead, the form stays frozen and OnFormDataUpdateAfter releases it at its end.
                if (!GetBubbleEvent())
                {
                    tmpForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Finishes an update using the tmpRtgUdo created in OnFormDataUpdateBefore. AfterUpdate
        /// gets the success flag, and an error there goes to the status bar without stopping the
        /// reload.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpSAPForm = businessObjectInfo.CurrentForm;

            try
            {
                (tmpRtgUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception exc)
            {
                ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            (tmpRtgUdo as API.Documents.Routing.Routing).LoadToForm(tmpSAPForm);
            try
            {
                // Sets the "Load" user data source to "1". If Item throws because the source does
                // not exist yet, the catch adds it as a short number of size 5 and then sets the
                // value.
                tmpSAPForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                tmpSAPForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tmpSAPForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            tmpSAPForm.Freeze(false);
        }

        /// <summary>
        /// Checks before a delete. The routing is read from the form, and a false result from
        /// CanDelete or any exception cancels the delete with a message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpSAPForm = businessObjectInfo.CurrentForm;
            // The factory result is converted to IRouting as at the other call sites.
            // CanDelete decides whether the delete may go ahead.
            IRouting tmpRtgUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Documents.Routing) as IRouting;
            try
            {
                tmpSAPForm.Freeze(true);
                (tmpRtgUDO as API.Core.UIUDOBean).LoadFromForm(tmpSAPForm);
                if (!(tmpRtgUDO as API.Core.IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, tmpRtgUDO.ErrorDescription);
                }
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                tmpSAPForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful delete the operation combo is emptied, as it is after an add.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }

        /// <summary>
        /// No work is needed before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, a new routing object reads the form and writes its load-time data
        /// back. Exceptions are rethrown to the caller, and the finally block still runs first.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            IRouting tmpRtgUDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Documents.Routing) as IRouting;
            Form sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                (tmpRtgUDO as API.Core.UIUDOBean).LoadFromForm(sapForm);
                (tmpRtgUDO as API.Core.UIUDOBean).LoadToFormAfterLoad(sapForm);
            }
            catch
            {
                throw;
            }
            finally
            {
                // If the form is in update mode after the load, it is set back to OK mode so the
                // record just loaded shows as unchanged.
                if (sapForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    sapForm.Mode = BoFormMode.fm_OK_MODE;
                }
                sapForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_Routing" are handled, and every other
        /// form is skipped.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
        }

        /// <summary>
        /// Looks up the form by its UID, removes every valid value from the "rtgOprCbx" combo and
        /// clears the "OprCdCbxDS" user data source that is bound to it.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            ComboBox cb_OprCd = form.Items.Item("rtgOprCbx").Specific as ComboBox;

            // If the combo is already empty the loop does not run, and only the data source is
            // cleared.
            while (cb_OprCd.ValidValues.Count != 0)
            {
                // Each pass removes whatever is at index 0, so the count drops by one each time.
                // With three values the loop runs three times and ends at zero.
                cb_OprCd.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }

            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
