/*
 * Handles the costed bill of materials selection form, where the user picks an item and confirms
 * to open the costed bill of materials for that item's BOM. Before the item picker opens, its
 * choices are narrowed to item codes found in the @DORBEFEN_OBOM table. After a pick, the chosen
 * code is stored in the form's "ItemCode" user data source, and the OK handler later reads it back
 * from there. On OK the item is checked for a BOM on its default revision and, when dynamic
 * costing is on, for a working data layer connection. Only when every check passes is the costing
 * form opened. Every COM object taken from the form is released in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Queries.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSelectionCriteria
{
    [EnableEvent("DORBEFEN_CostedBomSC")]
    class CostedBillOfMaterialsSelectionCriteriaEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the item picker opens and replaces its conditions each time. This means the
        /// list reflects the BOM table as it is at that moment, not when the form was created.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_ItemCodes")
                {
                    ChooseFromListCollection chooseFromLists = form.ChooseFromLists;
                    ChooseFromList itemCodesChooseFromList = chooseFromLists.Item("CFL_ItemCodes");
                    try
                    {
                        itemCodesChooseFromList.SetConditions(GetConditions(GetBomItems()));
                    }
                    finally
                    {
                        // Objects are released in the reverse order to how they were taken. The
                        // form itself is released in the outer finally.
                        Memory.ReleaseComObject(itemCodesChooseFromList);
                        Memory.ReleaseComObject(chooseFromLists);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Copies the picked item code into the "ItemCode" user data source, which GetItemCode
        /// reads when OK is pressed. Any error is shown to the user and swallowed, so it does not
        /// escape the event.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                if (cflEvent.ChooseFromListUID != "CFL_ItemCodes")
                    return;
                try
                {
                    if (cflEvent.SelectedObjects != null)
                    {
                        DataTable selectedObjects = cflEvent.SelectedObjects;
                        DataRows selectedRows = selectedObjects.Rows;
                        try
                        {
                            // Only row 0 is read, so if several rows are picked, just the first
                            // item code is kept.
                            if (selectedRows.Count > 0)
                            {
                                object itemCodeValue = selectedObjects.GetValue("ItemCode", 0).ToString();
                                DataSource dbd = form.DataSources;
                                UserDataSources ud = dbd.UserDataSources;

                                UserDataSource itemCodeUserDataSource = ud.Item("ItemCode");
                                try
                                {
                                    itemCodeUserDataSource.ValueEx = itemCodeValue.ToString();
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(itemCodeUserDataSource);
                                    Memory.ReleaseComObject(ud);
                                    Memory.ReleaseComObject(dbd);
                                }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(selectedRows);
                            Memory.ReleaseComObject(selectedObjects);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(cflEvent);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Item "2" closes the form. Item "1" runs a chain of checks, and each failing check shows
        /// a message, cancels the event and returns before the costing form is opened.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "2")
                {
                    form.Close();
                }
                else if (itemEvent.ItemUID == "1")
                {
                    string itemCode = GetItemCode(form);
                    // Catches the case where OK is pressed before any item has been picked, since
                    // the user data source is then empty.
                    if (string.IsNullOrEmpty(itemCode))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_CostedBomSelectionCriteria_ItemIsNotSelected");
                        this.SetBubbleEvent(false);
                        return;
                    }

                    // An item with no BOM for its default revision comes back as an empty string
                    // from GetBomCode and is rejected here.
                    string bomCode = GetBomCode(itemCode);
                    if (string.IsNullOrEmpty(bomCode))
                    {
                        StatusBarTools.DisplayMessage("CostedBillOfMaterials_SelectedItemDoesNotHaveABomStructureForItsDefaultRevision");
                        this.SetBubbleEvent(false);
                        return;
                    }

                    // When dynamic costing is off, the data layer checks below are skipped and the
                    // form opens straight away.
                    bool isDynamicCostingEnabled = DynamicCostingDataManager.IsDynamicCostingEnabled(string.Empty);
                    if (isDynamicCostingEnabled)
                    {
                        try
                        {
                            if (DataLayer.GetLayerState(string.Empty) != DataLayerState.Initialized)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                // This path cancels the bubble event, like the other failure
                                // paths, so the default OK action does not run.
                                this.SetBubbleEvent(false);
                                return;
                            }
                            // The connection is opened only to prove it can be made and is
                            // disposed of at once. A null connection gets the same two messages as
                            // a thrown error.
                            using (var conn = DataLayer.GetConnection(string.Empty))
                            {
                                if (conn == null)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                            }
                        }
                        catch
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            this.SetBubbleEvent(false);
                            return;
                        }
                    }

                    // open main form
                    CostedBillOfMaterialsGuiManager manager = new CostedBillOfMaterialsGuiManager(string.Empty, bomCode, "000");
                    // A failure while building the costing form is shown to the user, but the
                    // bubble event is not cancelled here.
                    try
                    {
                        manager.InitializeForm();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Limits this handler to events from the selection criteria form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CostedBomSC";
        }

        #region Bom logic
        /// <summary>
        /// Returns the "Code" field of the current record from the default-revision BOM query. If
        /// the query finds no rows, it returns "", which the OK handler treats as "no BOM".
        /// </summary>
        private String GetBomCode(String itemCode)
        {
            CostedBillOfMaterialsQueries query = new CostedBillOfMaterialsQueries();
            using (CTRecordset rs = query.GetBomCodeForDefaultItemRevision(string.Empty, itemCode))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                return rs.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Reads the item code that OnChooseFromListAfter stored. It releases the data source
        /// objects in reverse order even though it returns from inside the try block.
        /// </summary>
        private string GetItemCode(Form form)
        {
            DataSource dbd = form.DataSources;
            UserDataSources ud = dbd.UserDataSources;

            UserDataSource itemCodeUserDataSource = ud.Item("ItemCode");
            try
            {
                return itemCodeUserDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(itemCodeUserDataSource);
                Memory.ReleaseComObject(ud);
                Memory.ReleaseComObject(dbd);
            }
        }

        private List<string> GetBomItems()
        {
            QueryManager manager = new QueryManager();
            manager.SimpleTableName = "@DORBEFEN_OBOM";
            manager.SetSimpleResultFields(new string[] { "U_ItemCode" });
            using (CTRecordset queryResult = manager.ExecuteSimpleParameters(DICompany))
            {
                int recordCount = queryResult.RecordCount;
                List<string> result = new List<string>(1);
                if (recordCount == 0)
                {
                    return result;
                }

                for (int i = 0; i < recordCount; i++)
                {
                    // MoveNext at the end of each pass advances the recordset; without it, every
                    // pass would read the same row.
                    var tmp = queryResult.Fields.Item("U_ItemCode").Value.ToString();
                    if (result.Contains(tmp) == false)
                    {
                        result.Add(tmp);
                    }
                    queryResult.MoveNext();
                }
                return result;
            }
        }
        /// <summary>
        /// Builds one "ItemCode equals value" condition per code, joined by OR, with an extra
        /// bracket around the whole group. For example, ["A","B","C"] becomes ((ItemCode = A) OR
        /// (ItemCode = B) OR (ItemCode = C)). An empty list returns a Conditions object with no
        /// entries.
        /// </summary>
        private Conditions GetConditions(List<string> itemCodes)
        {
            if (itemCodes.Count == 0)
            {
                return new Conditions();
            }
            else
            {
                Conditions _tmpConditionCollection = new Conditions();
                for (int _i = itemCodes.Count, i = 0; i < _i; i++)
                {
                    var _tmpCondition = _tmpConditionCollection.Add();

                    _tmpCondition.BracketOpenNum = 1;
                    // The first condition opens two brackets. The extra one starts the outer group
                    // that wraps all the OR terms.
                    if (i == 0)
                    {
                        _tmpCondition.BracketOpenNum += 1;
                    }
                    _tmpCondition.Alias = "ItemCode";
                    _tmpCondition.Operation = BoConditionOperation.co_EQUAL;
                    _tmpCondition.CondVal = itemCodes[i];
                    _tmpCondition.BracketCloseNum = 1;
                    // The last condition closes two brackets to end the outer group and gets no
                    // relationship. Every earlier condition is joined to the next one with OR.
                    // With a single code, that one condition both opens and closes two brackets.
                    if (i == (itemCodes.Count - 1))
                    {
                        _tmpCondition.BracketCloseNum += 1;
                    }
                    else
                    {
                        _tmpCondition.Relationship = BoConditionRelationship.cr_OR;
                    }
                }
                return _tmpConditionCollection;
            }
        }
        #endregion

        private string GetBomCode(string itemCode, string revisionCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revisionCode)) { return string.Empty; }
            return API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, itemCode, revisionCode);
        }
    }
}
