/*
 * Hooks the data events of forms whose type is DORBEFEN_Routing and routes each add, update,
 * delete and load through a routing UDO object built by the factory. Before add and update, the
 * three grid data tables are copied into their child DB data sources, and the object is then
 * loaded from the form and checked. A failed check or an exception cancels the event. Update is
 * split across two calls: OnFormDataUpdateBefore stores the form and object in the class-level
 * tmpForm and tmpRtgUdo and leaves the form frozen, and OnFormDataUpdateAfter reuses that object
 * and unfreezes the form. After a successful add or delete, the operation-code combo box is
 * emptied.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        public RoutingDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new routing before it is added; a failed check or any exception sets the
        /// bubble flag false with a message, which cancels the add. The tmpForm and tmpRtgUdo here
        /// are locals that shadow the class-level ones.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tmpForm = businessObjectInfo.CurrentForm;
            // Freezing stops repaints while the tables are copied; the finally block thaws the
            // form on success and on failure.
            tmpForm.Freeze(true);
            try
            {
                var tmpRtgUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;

                // Each data table is copied into its DB data source using only the listed
                // destination columns, before LoadFromForm reads the form: OprRPrDT goes to
                // @DORBEFEN_RTG4, OprRscDT to @DORBEFEN_RTG3, OprPrpDT to @DORBEFEN_RTG2.
                var actDT = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var operationResourceProductsDT = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var operationResourceProductsDestinationTableColumnNames = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                actDT.CopyDataTableToDBDataSource(operationResourceProductsDT, operationResourceProductsDestinationTableColumnNames);

                var oprRscDt = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var oprRscDBSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var oprRscDestinationTableColumnNames = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                oprRscDt.CopyDataTableToDBDataSource(oprRscDBSource, oprRscDestinationTableColumnNames);

                var oprPrpDt = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var oprPrpDBSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                // RTG2 rows carry no U_RtgOprRscCode, so this list has three columns instead of
                // four.
                var oprPrpDestinationTableColumnNames = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                oprPrpDt.CopyDataTableToDBDataSource(oprPrpDBSource, oprPrpDestinationTableColumnNames);

                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                // A false return from LoadToFormBeforeAdd cancels the add with the object's
                // ErrorDescription.
                if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeAdd(tmpForm))
                {
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
            }
            catch (ResourceTimesNotValidException RTNe)
            {
                // The specific catches here act the same as the general one: cancel with the
                // exception's message.
                SetBubbleEvent(false, RTNe.Message);
            }
            catch (OperationResourceInvalidCycleValueException ve)
            {
                SetBubbleEvent(false, ve.Message);
            }
            catch (API.Core.UDOException E)
            {
                SetBubbleEvent(false, E.Message);
            }
            catch (Exception E)
            {
                SetBubbleEvent(false, E.Message);
            }
            finally
            {
                tmpForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only a successful add resets the combo and runs AfterAdd; the form is unfrozen below
            // either way.
            if (businessObjectInfo.ActionSuccess)
            {
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                // Unlike the before-add handler, this writes the class-level tmpForm and tmpRtgUdo
                // fields.
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                try
                {
                    (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                    // AfterAdd is reached only when LoadToFormBeforeUpdate returns true; an
                    // exception is shown on the status bar instead of cancelling, since this is
                    // the after-add event.
                    if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                        (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }
            }
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stores the form and a new routing object in the class-level fields;
            // OnFormDataUpdateAfter uses the tmpRtgUdo set here, so it must run after this
            // handler.
            tmpForm = businessObjectInfo.CurrentForm;
            tmpForm.Freeze(true);
            try
            {
                tmpRtgUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;

                // The same three table copies as before an add, done before the object reads the
                // form.
                var operationResourceProductDataSource = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var oprRscPrpDBSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var operationResourceProductDestinationTableColumnNames = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                operationResourceProductDataSource.CopyDataTableToDBDataSource(oprRscPrpDBSource, operationResourceProductDestinationTableColumnNames);

                var operationResourceDataSource = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var rtgOprRscDBSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var operationResourceDestinationTableColumnNames = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                operationResourceDataSource.CopyDataTableToDBDataSource(rtgOprRscDBSource, operationResourceDestinationTableColumnNames);

                var rtgOprPrpDt = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var rtgOprPrpDBSource = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var rtgOprPrpDestinationTableColumnNames = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                rtgOprPrpDt.CopyDataTableToDBDataSource(rtgOprPrpDBSource, rtgOprPrpDestinationTableColumnNames);

                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                {
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
            }
            catch (ResourceTimesNotValidException RTNe)
            {
                SetBubbleEvent(false, RTNe.Message);
            }
            catch (OperationResourceInvalidCycleValueException ve)
            {
                SetBubbleEvent(false, ve.Message);
            }
            catch (Exception E)
            {
                // Unexpected errors show on the status bar with the translated
                // DORBEFEN_UpdateError prefix, and the update is cancelled without a bubble
                // message.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {E.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
            finally
            {
                // The form is thawed here only when the update is cancelled; on success it stays
                // frozen until OnFormDataUpdateAfter calls Freeze(false).
                if (!GetBubbleEvent()) tmpForm.Freeze(false);
            }
        }

        /// <summary>
        /// Finishes an update with the object stored by OnFormDataUpdateBefore, writes that object
        /// back to the form and sets the Load user data source to 1.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tmpForm = businessObjectInfo.CurrentForm;

            try
            {
                (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }
            (tmpRtgUdo as API.Documents.Routing.Routing).LoadToForm(tmpForm);
            try
            {
                // Item throws when no Load user data source exists yet; the catch then creates it
                // as a short number of length 5 and sets it, so later updates take the first
                // branch.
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

        /// <summary>
        /// Blocks the delete when CanDelete returns false or an exception is thrown, using the
        /// object's ErrorDescription or the exception message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tmpForm = businessObjectInfo.CurrentForm;
            IRouting tmpRtgUdo =
                API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing);
            try
            {
                tmpForm.Freeze(true);
                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                if (!tmpRtgUdo.CanDelete())
                    SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
            }
            catch (Exception E)
            {
                SetBubbleEvent(false, E.Message);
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
                // The combo is cleared only when the delete succeeded.
                ResetOperationCodeComboBox(businessObjectInfo.FormUID);
            }
        }

        /// <summary>
        /// Nothing is done before a load; all work happens in OnFormDataLoadAfter.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Loads a routing object from the just-loaded form and lets it write its after-load values
        /// back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tmpRtgUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
            var tmpForm = businessObjectInfo.CurrentForm;
            try
            {
                tmpForm.Freeze(true);
                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                (tmpRtgUdo as UIUDOBean).LoadToFormAfterLoad(tmpForm);
            }
            catch
            {
                // Exceptions propagate unchanged; the catch only rethrows, and the finally still
                // runs.
                throw;
            }
            finally
            {
                // If loading left the form in update mode, it is set back to OK mode so a freshly
                // loaded record does not show as changed.
                if (tmpForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    tmpForm.Mode = BoFormMode.fm_OK_MODE;
                }
                tmpForm.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_Routing are handled; any other FormTypeEx
            // gives false.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
            return result;
        }
        /// <summary>
        /// Empties the rtgOprCbx combo box of the given form and blanks its user data source
        /// OprCdCbxDS.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
            Form form = ConnectionHolder.Application.Forms.Item(formUid);
            ComboBox operationCodeComboBox = (form.Items.Item("rtgOprCbx").Specific as ComboBox);
            // Removing index 0 until Count is 0 drops every entry, so three values take three
            // removals; an empty list skips the loop.
            while (operationCodeComboBox.ValidValues.Count != 0)
                operationCodeComboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
            // ValueEx is cleared so the combo holds no selection from the removed values.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = String.Empty;
        }
    }
}
