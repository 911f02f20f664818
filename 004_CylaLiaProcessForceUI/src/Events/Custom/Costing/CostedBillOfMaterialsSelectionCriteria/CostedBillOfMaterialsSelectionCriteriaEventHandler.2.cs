/*
 * Drives a small selection form of type "DORBEFEN_CostedBomSC". HandleEvent limits the handler to
 * that form. The choose-from-list callback copies a picked item code into the form's "ItemCode"
 * user data source. Pressing item "1" reads that value back, finds the bill-of-materials code for
 * the item's default revision and opens the costed bill of materials form for it, while item "2"
 * just closes the form. When dynamic costing is enabled, the press first checks that the data
 * layer is initialized and that a connection can be obtained, and every COM object taken from the
 * SDK is released in finally blocks, innermost first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.Queries.CostedBillOfMaterials;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSelectionCriteria
{
    [EnableEvent("DORBEFEN_CostedBomSC")]
    class CostedBillOfMaterialsSelectionCriteriaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a choose-from-list closes and handles only the "CFL_ItemCodes" list. Any
        /// error while copying the value is shown to the user rather than passed on, and the form
        /// is released in every case.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    var cflEvent = itemEvent.CFL_Event;
                    if (cflEvent.ChooseFromListUID == "CFL_ItemCodes")
                    {
                        try
                        {
                            // The data table is only touched when the list returned a selection
                            // object.
                            if (cflEvent.SelectedObjects != null)
                            {
                                var dataTable = cflEvent.SelectedObjects;
                                var rows = dataTable.Rows;
                                try
                                {
                                    if (rows.Count > 0)
                                    {
                                        // Only the first selected row is read, so any further rows
                                        // in a multi-row selection are ignored.
                                        var itemCode = dataTable.GetValue("U_ItemCode", 0).ToString();

                                        var dataSource = form.DataSources;

                                        var userDataSources = dataSource.UserDataSources;

                                        var userDataSource = userDataSources.Item("ItemCode");

                                        try
                                        {
                                            // Writing through ValueEx fills the same user data
                                            // source that GetItemCode reads when item "1" is
                                            // pressed.
                                            userDataSource.ValueEx = itemCode;
                                        }
                                        finally
                                        {
                                            // Released in reverse order of acquisition: the data
                                            // source item, then its collection, then the form's
                                            // DataSources.
                                            Memory.ReleaseComObject(userDataSource);
                                            Memory.ReleaseComObject(userDataSources);
                                            Memory.ReleaseComObject(dataSource);
                                        }
                                    }
                                }
                                finally
                                {
                                    // Rows and data table are released even when the selection
                                    // held no rows.
                                    Memory.ReleaseComObject(rows);
                                    Memory.ReleaseComObject(dataTable);
                                }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(cflEvent);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Runs before the press is processed, so SetBubbleEvent(false) can stop it. Item "2"
        /// closes the form, item "1" checks its inputs and opens the costed bill of materials, and
        /// presses on any other item pass through untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "2")
                    {
                        // The form is closed here, and the reference is still released by the
                        // finally block below.
                        form.Close();
                        return;
                    }

                    if (itemEvent.ItemUID == "1")
                    {
                        var itemCode = GetItemCode(form);
                        // A null or empty value means no item has been picked from the list yet.
                        if (string.IsNullOrEmpty(itemCode))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_CostedBomSelectionCriteria_ItemIsNotSelected");
                            SetBubbleEvent(false);
                            return;
                        }

                        // GetBomCode returns an empty string when the query finds no record, so
                        // this check also covers items with no structure for their default
                        // revision.
                        var bomCode = GetBomCode(itemCode);
                        if (string.IsNullOrEmpty(bomCode))
                        {
                            StatusBarTools.DisplayMessage("CostedBillOfMaterials_SelectedItemDoesNotHaveABomStructureForItsDefaultRevision");
                            SetBubbleEvent(false);
                            return;
                        }

                        if (DynamicCostingDataManager.IsDynamicCostingEnabled(""))
                        {
                            try
                            {
                                // An uninitialized layer shows the configuration messages and
                                // cancels the press, like the other failure paths here.
                                if (DataLayer.GetLayerState("") != DataLayerState.Initialized)
                                {
                                    StatusBarTools.DisplayErrorMessage(
                                        "DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                    StatusBarTools.DisplayErrorMessage(
                                        "DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                    StatusBarTools.DisplayErrorMessage(
                                        "DORBEFEN_DataLayerIsNotInitialized");
                                    SetBubbleEvent(false);
                                    return;
                                }

                                // The connection is only obtained to prove one is available. The
                                // finally block below closes and disposes it straight away, so
                                // nothing here keeps it open.
                                var connection = DataLayer.GetConnection("");

                                try
                                {
                                    if (connection == null)
                                    {
                                        StatusBarTools.DisplayErrorMessage(
                                            "DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                        StatusBarTools.DisplayErrorMessage(
                                            "DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                        SetBubbleEvent(false);
                                        return;
                                    }
                                }
                                finally
                                {
                                    if (connection != null)
                                    {
                                        connection.Close();
                                        connection.Dispose();
                                    }
                                }
                            }
                            catch
                            {
                                // Any exception from the layer-state check or the connection
                                // lookup gives the two configuration messages, without the
                                // data-layer one, and cancels the press.
                                StatusBarTools.DisplayErrorMessage(
                                    "DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");

                                StatusBarTools.DisplayErrorMessage(
                                    "DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                SetBubbleEvent(false);
                                return;
                            }
                        }

                        // The manager is built from the resolved bomCode. If initializing its form
                        // throws, the error is shown instead of thrown, and the press is not
                        // cancelled.
                        var costedBillOfMaterialsGuiManager = new CostedBillOfMaterialsGuiManager("", bomCode, "000");
                        try
                        {
                            costedBillOfMaterialsGuiManager.InitializeForm();
                        }
                        catch (Exception e)
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Filters the events this handler receives to the one form type, the same string the
        /// EnableEvent attribute names.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_CostedBomSC";
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Queries the bill-of-materials code for the item's default revision and returns an empty
        /// string when no record comes back, which the caller treats as missing. Only the Code
        /// field of the current record is read, and the using block disposes the record set on both
        /// paths.
        /// </summary>
        private string GetBomCode(string itemCode)
        {
            using (var rs = new CostedBillOfMaterialsQueries().GetBomCodeForDefaultItemRevision("", itemCode))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }

                return rs.Fields.Item("Code").Value;
            }
        }
        /// <summary>
        /// Reads the item code stored by the choose-from-list handler and releases the three COM
        /// objects after the value has been copied out.
        /// </summary>
        private string GetItemCode(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var userDataSource = userDataSources.Item("ItemCode");

            try
            {
                return userDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
