/*
 * Handles SAP Business One form data events for the DORBEFEN_Routing form by running each add,
 * update, delete and load through a routing document created by UdoFactoryClass. Before add and
 * update it copies three form data tables into their child DB data sources, loads the document
 * from the form, and cancels the action with SetBubbleEvent when validation fails or throws.
 * Update takes two calls: OnFormDataUpdateBefore stores the form and document in tmpForm and
 * tmpRtgUdo and leaves the form frozen when the update proceeds. OnFormDataUpdateAfter then reuses
 * that document and unfreezes the form. A successful add or delete clears the operation code combo
 * box.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Logging;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.UI.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before an add is committed; SetBubbleEvent(false, ...) here cancels the add and
        /// shows the given message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                // Freezing stops redraws while data sources are rewritten; the inner finally or
                // the outer catch unfreezes the form again.
                oForm.Freeze(true);
                var oRtg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;

                // Copies the listed columns of each data table into the matching DB data source,
                // before LoadFromForm, so the document reads these rows with the header.
                var oprT = oForm.DataSources.DataTables.Item("OprRPrDT");
                var ctOprT4 = oForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var fields4 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprT, ctOprT4, fields4);

                var rscT = oForm.DataSources.DataTables.Item("OprRscDT");
                var ctOprT3 = oForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var fields3 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(rscT, ctOprT3, fields3);

                var prpT = oForm.DataSources.DataTables.Item("OprPrpDT");
                var ctOprT2 = oForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var fields2 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(prpT, ctOprT2, fields2);

                (oRtg as UIUDOBean).LoadFromForm(oForm, true);
                try
                {
                    // A false result cancels the add with the document's ErrorDescription; an
                    // exception cancels it with the exception message.
                    if (!(oRtg as UIUDOBean).LoadToFormBeforeAdd(oForm))
                        SetBubbleEvent(false, (oRtg as IUDOBean).ErrorDescription);
                }
                catch (ResourceTimesNotValidException ex)
                {
                    // Each specific catch ends like the general one: the add is cancelled and the
                    // message shown.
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
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs on both the pass and the cancel path, so neither leaves the form
                    // frozen.
                    oForm.Freeze(false);
                }

            }
            catch (System.Exception)
            {
                // Covers failures before the inner try, such as a missing data table, which would
                // otherwise leave the form frozen; the exception is then passed on.
                businessObjectInfo.CurrentForm.Freeze(false);
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    // Empties the combo first so operation codes from the previous state are not
                    // offered.
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);

                    // Stores the form and document in the shared tmpForm and tmpRtgUdo fields,
                    // which the update handlers also write and read.
                    tmpForm = businessObjectInfo.CurrentForm;
                    tmpForm.Freeze(true);
                    tmpRtgUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);

                    try
                    {
                        (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm);
                        // AfterAdd runs only when LoadToFormBeforeUpdate returns true; errors here
                        // only reach the status bar, since the add is already committed.
                        if ((tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm))
                            (tmpRtgUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                    catch (System.Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
                // Runs whether or not the add succeeded; on a failed add this method never froze
                // the form.
                businessObjectInfo.CurrentForm.Freeze(false);

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// First half of the update pair; OnFormDataUpdateAfter reads the tmpRtgUdo set here, so
        /// the two must run in that order.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tmpForm = businessObjectInfo.CurrentForm;
                tmpForm.Freeze(true);
                tmpRtgUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting);

                var oprT = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                var ctOprT4 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var fields4 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprT, ctOprT4, fields4);

                var rscT = tmpForm.DataSources.DataTables.Item("OprRscDT");
                var ctOprT3 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                var fields3 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(rscT, ctOprT3, fields3);

                var prpT = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                var ctOprT2 = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                var fields2 = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(prpT, ctOprT2, fields2);

                (tmpRtgUdo as UIUDOBean).LoadFromForm(tmpForm, true);
                try
                {
                    // A false result cancels the update with the document's ErrorDescription.
                    if (!(tmpRtgUdo as UIUDOBean).LoadToFormBeforeUpdate(tmpForm)) SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
                }
                catch (ResourceTimesNotValidException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                catch (OperationResourceInvalidCycleValueException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                catch (System.Exception ex)
                {
                    // Unlike the add path, general failures go to the status bar with a translated
                    // prefix, and the update is cancelled with no further message.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Only a cancelled update unfreezes here; when it proceeds the form stays
                    // frozen until OnFormDataUpdateAfter.
                    if (!GetBubbleEvent()) tmpForm.Freeze(false);
                }

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the update outcome to AfterUpdate on the document kept from
        /// OnFormDataUpdateBefore, then writes that document back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    (tmpRtgUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                (tmpRtgUdo as API.Documents.Routing.Routing).LoadToForm(oForm);
                try
                {
                    // Sets the Load user data source to 1; if Item throws because it does not
                    // exist yet, it is added as a short number of size 5 and then set.
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                // Ends the freeze started in OnFormDataUpdateBefore.
                oForm.Freeze(false);

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Vetoes the delete when CanDelete returns false, using ErrorDescription, or when loading
        /// or the check throws, using the exception message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = businessObjectInfo.CurrentForm;
                IRouting rtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing);
                try
                {
                    oForm.Freeze(true);
                    (rtgUdo as UIUDOBean).LoadFromForm(oForm);
                    if (!(rtgUdo.CanDelete()))
                        SetBubbleEvent(false, rtgUdo.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    // A successful delete also clears the combo so codes of the removed record are
                    // not offered.
                    ResetOperationCodeComboBox(businessObjectInfo.FormUID);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Does no work; the empty try only passes exceptions through.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form data and lets LoadToFormAfterLoad
        /// fill the dependent parts of the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var rtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Routing) as IRouting;
                var oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    (rtgUdo as UIUDOBean).LoadFromForm(oForm);
                    (rtgUdo as UIUDOBean).LoadToFormAfterLoad(oForm);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // Writing to the form after a load can switch it into update mode; resetting
                    // to OK mode keeps a just-loaded record from showing as changed.
                    if (oForm.Mode == BoFormMode.fm_UPDATE_MODE) oForm.Mode = BoFormMode.fm_OK_MODE;
                    oForm.Freeze(false);
                }

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool
HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits this handler to events whose form type is DORBEFEN_Routing.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void ResetOperationCodeComboBox(string formUid)
        {
            var form = ConnectionHolder.Application.Forms.Item(formUid);
            var operationCodeComboBox = form.Items.Item("rtgOprCbx").Specific as SAPbouiCOM.ComboBox;
            while (operationCodeComboBox.ValidValues.Count != 0)
            {
                // Always removes index 0, because each removal shifts the rest down; with three
                // values the loop runs three times and stops at count 0.
                operationCodeComboBox.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            // Also clears the OprCdCbxDS user data source, so no earlier selection value remains.
            form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
        }
    }
}
