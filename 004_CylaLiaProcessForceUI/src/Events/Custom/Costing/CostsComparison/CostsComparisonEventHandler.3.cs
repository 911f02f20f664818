/*
 * Handles SAP Business One UI item events for the costs comparison form, whose form type is
 * DORBEFEN_CostsComp, and keeps its header fields and example batch size lines consistent. Each
 * handler reads the form into a costs comparison UDO with LoadFromForm, changes the UDO, and
 * writes it back with LoadToForm, so all edits happen on the UDO between those two calls. Picking
 * a bill of materials, cost category or routing zeroes the computed totals of the filled batch
 * lines. The refresh button recomputes those totals through the dynamic costing roll-up, but only
 * when item, revision and cost category are set and the data layer is reachable.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonEventHandler : ApplicationItemEvent
    {
        public CostsComparisonEventHandler()
        {
            // Item UIDs whose change makes OnValidateAfter reload the form through the UDO. The
            // initial capacity of 1 only sizes the list; it grows as the five entries are added.
            ControlsToValidate = new List<string>(1);
            ControlsToValidate.Add("ItmCodeTbx");
            ControlsToValidate.Add("RevCodeTbx");
            ControlsToValidate.Add("CostCatTbx");
            ControlsToValidate.Add("RtgCodeTbx");
            ControlsToValidate.Add("DORBEFEN_CMP1");
        }

        /// <summary>
        /// Before the routing choose-from-list opens, this limits it to the routings the query
        /// returns for the form's current item and revision. If none come back, it shows a message
        /// and cancels the event so the list is not shown.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
            try
            {
                if (cfl_Event.ChooseFromListUID == "CFL_Routings")
                {
                    API.Documents.Costing.CostsComparison.ICostsComparison udo = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.DORBEFEN_CostsComp) as API.Documents.Costing.CostsComparison.ICostsComparison;
                    udo.LoadFromForm(form);
                    // GetRoutings returns an empty list when item or revision is empty, so this
                    // one count check covers both missing input and an item with no routings.
                    List<string> recordset = GetRoutings(udo.U_ItemCode, udo.U_RevisionCode);
                    if (recordset.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("CostsComparisonThereAreNoRoutingsOrTheDataIsInsufficientMessage");
                        SetBubbleEvent(false);
                        return;
                    }

                    SAPbouiCOM.ChooseFromListCollection chooseFromListCollection = form.ChooseFromLists;
                    SAPbouiCOM.ChooseFromList chooseFromList = chooseFromListCollection.Item("CFL_Routings");
                    try
                    {
                        // The filter becomes an OR of the returned codes. For example, codes R1
                        // and R2 give ((U_RtgCode = R1) OR (U_RtgCode = R2)).
                        chooseFromList.SetConditions(GetRoutingConditions(recordset));
                    }
                    finally
                    {
                        // The list is released before the collection it came from, and both are
                        // released even if SetConditions throws.
                        Memory.ReleaseComObject(chooseFromList);
                        Memory.ReleaseComObject(chooseFromListCollection);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cfl_Event);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a selection, copies fields from the first selected row into the UDO, depending on
        /// which choose-from-list fired. Find mode is skipped so search criteria typed into the
        /// form are not overwritten.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable selectedObjects = cfl_Event.SelectedObjects;
            try
            {
                // Closing the list without choosing gives no data table or no rows, and both cases
                // return before the form is touched.
                if (selectedObjects == null)
                    return;

                DataRows rows = selectedObjects.Rows;
                try
                {
                    if (rows.Count <= 0)
                        return;

                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        if (cfl_Event.ChooseFromListUID == "CFL_BillOfMaterials")
                        {
                            if (form.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                API.Documents.Costing.CostsComparison.ICostsComparison udo = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.DORBEFEN_CostsComp);
                                udo.LoadFromForm(form, true);
                                // Only row 0 is read, so with multiple selection every row after
                                // the first is ignored.
                                udo.U_ItemCode = selectedObjects.GetValue("U_ItemCode", 0);
                                udo.U_RevisionCode = selectedObjects.GetValue("U_Revision", 0);
                                // The routing list is filtered by item and revision, so a routing
                                // chosen for the previous bill of materials is cleared rather than
                                // kept.
                                udo.U_RoutingCode = "";
                                double operationBatchSize = selectedObjects.GetValue("U_BatchSize", 0);
                                // A bill of materials with batch size 0 would give a zero default
                                // line, so 0 is replaced by 1. For example, U_BatchSize 0 sets the
                                // default line to 1, while 250 sets it to 250.
                                SetDefaultBatchSize(udo, (operationBatchSize == 0) ? 1 : operationBatchSize);

                                // Totals computed for the previous selection are zeroed so they
                                // are not shown against the new one until Refresh recomputes them.
                                ResetCosts(udo);
                                udo.LoadToForm(form);

                                // Runs after LoadToForm so the matrix helper works on a form that
                                // already holds the new item, revision and default batch size.
                                Costing.CostsComparison.CostsComparisonDataEventHandler.SetBatchSizeMatrix(form, udo);
                                // A document being added stays in add mode. An existing one is
                                // switched to update mode so the change can be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_CostCategories")
                        {
                            if (form.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                API.Documents.Costing.CostsComparison.ICostsComparison udo = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.DORBEFEN_CostsComp);
                                udo.LoadFromForm(form, true);
                                // Changing the cost category keeps item, revision and routing, but
                                // the totals depend on the category and so are reset below.
                                udo.U_CostCategoryCode = selectedObjects.GetValue("U_CostCode", 0);

                                ResetCosts(udo);
                                udo.LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        else if (cfl_Event.ChooseFromListUID == "CFL_Routings")
                        {
                            if (form.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                API.Documents.Costing.CostsComparison.ICostsComparison udo = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.DORBEFEN_CostsComp);
                                udo.LoadFromForm(form, true);
                                // Routing codes offered here were restricted in
                                // OnChooseFromListBefore to those of the current item and
                                // revision.
                                udo.U_RoutingCode = selectedObjects.GetValue("U_RtgCode", 0);

                                ResetCosts(udo);
                                udo.LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(cfl_Event);
                Memory.ReleaseComObject(selectedObjects);
            }
        }

        /// <summary>
        /// Uses the "Load" user data source as a counter of matrix loads to suppress. While it is
        /// positive, one load is cancelled and the counter goes down by one. For example, 2 cancels
        /// the next two loads and lets the third through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.DataSource dataSources = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
            SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Load");

            try
            {
                // An empty or non-numeric value makes the conversion throw. The empty catch below
                // then lets the load go ahead and leaves the counter unchanged.
                int loadCount = System.Convert.ToInt32(userDataSource.ValueEx);//doesnt matter what exception exactly
                if (loadCount > 0)
                {
                    SetBubbleEvent(false);
                    userDataSource.ValueEx = (loadCount - 1).ToString();
                }
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The refresh button recomputes the example batch costs, and the three link buttons open
        /// related forms instead of their default behaviour. Any exception is registered and shown
        /// rather than passed on, and the form is always released.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "RefreshBtn")
                {
                    API.Documents.Costing.CostsComparison.ICostsComparison udo = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.DORBEFEN_CostsComp) as API.Documents.Costing.CostsComparison.ICostsComparison;
                    udo.LoadFromForm(form);

                    // The checks run in order, so only the first missing field is reported. No
                    // routing is needed for a refresh.
                    if (string.IsNullOrEmpty(udo.U_ItemCode))
                    {
                        StatusBarTools.DisplayMessage("CostsComparisonItemCodeIsNotDefinedMessage");
                        return;
                    }
                    else if (string.IsNullOrEmpty(udo.U_RevisionCode))
                    {
                        StatusBarTools.DisplayMessage("CostsComparisonRevisionCodeIsNotDefinedMessage");
                        return;
                    }
                    else if (string.IsNullOrEmpty(udo.U_CostCategoryCode))
                    {
                        StatusBarTools.DisplayMessage("CostsComparisonCostCategoryCodeIsNotDefinedMessage");
                        return;
                    }

                    try
                    {
                        // The roll-up below needs the data layer, so an uninitialized layer stops
                        // the refresh with configuration hints and leaves the lines unchanged.
                        if (CylaLia.Core.DI.Database.DataLayer.GetLayerState() != CylaLia.Core.DI.Database.DataLayerState.Initialized)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                            return;
                        }

                        // The connection is obtained only to prove one is available, and it is
                        // closed and disposed at once. An exception while getting it falls into
                        // the catch below and gives the same two configuration messages.
                        System.Data.Common.DbConnection dbConnection = CylaLia.Core.DI.Database.DataLayer.GetConnection();

                        try
                        {
                            if (dbConnection == null)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                return;
                            }
                        }
                        finally
                        {
                            if (dbConnection != null)
                            {
                                dbConnection.Close();
                                dbConnection.Dispose();
                            }
                        }
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                        return;
                    }

                    StatusBarTools.DisplayMessage("CostsComparisonCostsRefreshingMessage");

                    // RefreshCosts writes only into the UDO lines. LoadToForm then pushes the new
                    // totals to the matrix.
                    RefreshCosts(udo);
                    udo.LoadToForm(form);

                    StatusBarTools.DisplayMessage("CostsComparisonCostsWereRefreshedMessage");

                    // Only a saved document in OK mode is marked as changed. Add mode is left
                    // alone so a new document can still be added.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else if (itemEvent.ItemUID == "RevCodeLnk")
                {
                    // The default link action is cancelled first, so it stays suppressed even when
                    // there is no item code and nothing is opened.
                    SetBubbleEvent(false);

                    API.Documents.Costing.CostsComparison.ICostsComparison udo = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.DORBEFEN_CostsComp) as API.Documents.Costing.CostsComparison.ICostsComparison;
                    udo.LoadFromForm(form);

                    if (string.IsNullOrEmpty(udo.U_ItemCode))
                    {
                        return;
                    }

                    // The form is opened on the item details record found by item code. The lookup
                    // returns an empty string when no such record exists.
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", GetItemDetailsCode(udo.U_ItemCode), API.Core.ObjectTypes.DORBEFEN_OIDT);
                }
                else if (itemEvent.ItemUID == "CostCatLnk")
                {
                    SetBubbleEvent(false);
                    // Opens the cost categories form without positioning it on the category in the
                    // header.
                    Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_CCCT").LoadForm();
                }
                else if (itemEvent.ItemUID == "RtgCodeLnk")
                {
                    SetBubbleEvent(false);

                    API.Documents.Costing.CostsComparison.ICostsComparison udo = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.DORBEFEN_CostsComp) as API.Documents.Costing.CostsComparison.ICostsComparison;
                    udo.LoadFromForm(form);

                    if (string.IsNullOrEmpty(udo.U_RoutingCode))
                    {
                        return;
                    }

                    // The routing's U_RtgCode is turned into the Code key of its @DORBEFEN_ORTG
                    // record before the master data form is opened.
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", GetRoutingCode(udo.U_RoutingCode), API.Core.ObjectTypes.DORBEFEN_ORTG);
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only when one of the listed controls actually changed and the form is not in
            // find mode, so plain tabbing through fields costs nothing.
            if (itemEvent.ItemChanged && ControlsToValidate.Contains(itemEvent.ItemUID) && itemEvent.FormMode != (int)BoFormMode.fm_FIND_MODE)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                try
                {
                    // The form is frozen during the round trip so it repaints once. The finally
                    // block unfreezes it even if loading throws.
                    form.Freeze(true);

                    API.Documents.Costing.CostsComparison.ICostsComparison udo = API.Core.Factory.UdoFactoryClass.CreateDocument(API.Core.ObjectTypes.DORBEFEN_CostsComp) as API.Documents.Costing.CostsComparison.ICostsComparison;
                    // Reading the form and writing the same UDO straight back lets the form show
                    // whatever the UDO derives from the changed value.
                    udo.LoadFromForm(form, true);
                    udo.LoadToForm(form);
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for events raised on forms whose FormTypeEx is DORBEFEN_CostsComp.
            return itemEvent.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Zeroes the five total-cost fields on every filled batch line. With zero or one line the
        /// loop bound is not positive and nothing changes.
        /// </summary>
        private void ResetCosts(API.Documents.Costing.CostsComparison.ICostsComparison udo)
        {
            int count = udo.ExampleBatchSizes.Count;

            // skipping last element because it is new row.
            for (int i = 0; i < count - 1; i++)
            {
                udo.ExampleBatchSizes.SetCurrentLine(i);

                udo.ExampleBatchSizes.U_TCMaterial = 0;
                udo.ExampleBatchSizes.U_TCResources = 0;
                udo.ExampleBatchSizes.U_TCFixOH = 0;
                udo.ExampleBatchSizes.U_TCVarOH = 0;
                udo.ExampleBatchSizes.U_TCTotal = 0;
            }
        }

        /// <summary>
        /// Recomputes the totals line by line. A line with a batch size of zero or less is zeroed
        /// and reported, and any other line is rolled up through its own data manager. If a manager
        /// fails to initialize, the loop stops, so earlier lines keep their new totals and later
        /// lines keep their old ones.
        /// </summary>
        private void RefreshCosts(API.Documents.Costing.CostsComparison.ICostsComparison udo)
        {
            // A Y flag makes the roll-up recalculate based on the finished good batch size, and
            // any other value, including empty, passes false.
            bool recalcOnFgBatchSize = (udo.U_UseFGBatchSize == "Y");

            int count = udo.ExampleBatchSizes.Count;

            // skipping last element because it is new row.
            for (int i = 0; i < count - 1; i++)
            {
                udo.ExampleBatchSizes.SetCurrentLine(i);

                if (udo.ExampleBatchSizes.U_BatchSize <= 0)
                {
                    udo.ExampleBatchSizes.U_TCMaterial = 0;
                    udo.ExampleBatchSizes.U_TCResources = 0;
                    udo.ExampleBatchSizes.U_TCFixOH = 0;
                    udo.ExampleBatchSizes.U_TCVarOH = 0;
                    udo.ExampleBatchSizes.U_TCTotal = 0;
                    StatusBarTools.DisplayMessage("InvalidBatchSizeMessage", (i + 1), udo.ExampleBatchSizes.U_BatchSize);
                }
                else
                {
                    // A new manager is built for each line from the document's bill of materials
                    // code and cost category, and the using block disposes it after that line's
                    // totals are copied.
                    using (API.DynamicCosting.RollUp.DynamicCostingDataManager dataManager = new API.DynamicCosting.RollUp.DynamicCostingDataManager(udo.DS_BillOfMaterialsCode, udo.U_CostCategoryCode, false))
                    {
                        if (!dataManager.Initialize(null))
                        {
                            StatusBarTools.DisplayErrorMessage("CostsComparisonRefreshFailedError");
                            break;
                        }

                        // Co-product and scrap handling are both off, and the line's batch size is
                        // converted to decimal as the roll-up quantity.
                        dataManager.CalculateSingle(CoproductCalculationType.None, ScrapCalculationType.None, udo.U_CostCategoryCode, System.Convert.ToDecimal(udo.ExampleBatchSizes.U_BatchSize), recalcOnFgBatchSize);

                        // The result is read from the good keyed by item and revision, then from
                        // the header's cost category, and takes the first rolled entry.
                        Rolled rolledOperation = dataManager.Goods[API.DynamicCosting.RollUp.DynamicCostingDataManager.GetItemKey(udo.U_ItemCode, udo.U_RevisionCode)].Costing[udo.U_CostCategoryCode].Rolled[0];

                        // The roll-up's decimal totals are converted to double to fit the UDO line
                        // fields.
                        udo.ExampleBatchSizes.U_TCMaterial = System.Convert.ToDouble(rolledOperation.TcMaterial);
                        udo.ExampleBatchSizes.U_TCResources = System.Convert.ToDouble(rolledOperation.TcResources);
                        udo.ExampleBatchSizes.U_TCFixOH = System.Convert.ToDouble(rolledOperation.TcFixedOverhead);
                        udo.ExampleBatchSizes.U_TCVarOH = System.Convert.ToDouble(rolledOperation.TcVariableOverhead);
                        udo.ExampleBatchSizes.U_TCTotal = System.Convert.ToDouble(rolledOperation.TcTotal);
                    }
                }
            }
        }

        /// <summary>
        /// Gives every line flagged as default the new batch size. If no line is flagged, the
        /// trailing new row is filled as the default line and Add appends a fresh empty row, which
        /// keeps the empty last row that the cost loops skip.
        /// </summary>
        private void SetDefaultBatchSize(API.Documents.Costing.CostsComparison.ICostsComparison udo, double batchSize)
        {
            int linesCount = udo.ExampleBatchSizes.Count;
            bool found = false;

            // Unlike the cost loops, this loop also visits the last row, so a default flag set on
            // it is honoured.
            for (int i = 0; i < linesCount; i++)
            {
                udo.ExampleBatchSizes.SetCurrentLine(i);

                if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                {
                    found = true;
                    udo.ExampleBatchSizes.U_BatchSize = batchSize;
                }
            }

            if (!found)
            {
                udo.ExampleBatchSizes.SetCurrentLine(linesCount - 1);

                udo.ExampleBatchSizes.U_IsDefault = "Y";
                udo.ExampleBatchSizes.U_BatchSize = batchSize;
                udo.ExampleBatchSizes.U_Description = CylaLia.Core.Translations.Translation.GetTranslatedMessage("CostsComparisonDefaultBatchSizeValue");

                udo.ExampleBatchSizes.Add();
            }
        }

        /// <summary>
        /// Returns the routing codes found for an item and revision. Either argument being empty,
        /// or no rows found, gives an empty list without running or reading the query.
        /// </summary>
        private List<string> GetRoutings(string itemCode, string revisionCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revisionCode))
            {
                return new List<string>(1);
            }

            CylaLia.Core.DI.Database.CTRecordset recordset = new API.Queries.CostingQueries.CostingBaseQueries().GetCostsComparisonRoutings(itemCode, revisionCode);

            using (recordset)
            {
                if (recordset.RecordCount == 0)
                {
                    return new List<string>(1);
                }

                List<string> result = new List<string>(1);

                // Reads RecordCount rows in order, taking the RoutingCode field and advancing with
                // MoveNext after each one.
                for (int i = 0; i < recordset.RecordCount; i++)
                {
                    result.Add(recordset.Fields.Item("RoutingCode").Value);
                    recordset.MoveNext();
                }

                return result;
            }
        }

        /// <summary>
        /// Builds one U_RtgCode equality condition per routing and joins them with OR. The caller
        /// never passes an empty list, because it returns early when there are no routings.
        /// </summary>
        private SAPbouiCOM.Conditions GetRoutingConditions(List<string> routings)
        {
            // Made by the client (its conditions class by CLSID, which Mono cannot create).
            SAPbouiCOM.Conditions cons = (SAPbouiCOM.Conditions)CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_Conditions);

            int count = routings.Count;

            for (int i = 0; i < count; i++)
            {
                SAPbouiCOM.Condition con = cons.Add();

                // The first condition opens two brackets: one wraps the whole OR group and one
                // wraps its own comparison. Every later condition opens only its own bracket.
                if (i == 0)
                {
                    con.BracketOpenNum = 2;
                }
                else
                {
                    con.BracketOpenNum = 1;
                }

                con.Alias = "U_RtgCode";
                con.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                con.CondVal = routings[i];

                // The last condition closes its own bracket and the group bracket and gets no
                // relationship. Every earlier condition closes one bracket and links to the next
                // with OR.
                if (i == count - 1)
                {
                    con.BracketCloseNum = 2;
                }
                else
                {
                    con.BracketCloseNum = 1;
                    con.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }

            }

            return cons;
        }

        private string GetItemDetailsCode(string itemCode)
        {
            CylaLia.Core.DI.Database.QueryManager manager = new CylaLia.Core.DI.Database.QueryManager();
            manager.SimpleTableName = "@DORBEFEN_OIDT";
            manager.SetSimpleResultFields("Code");
            manager.SetSimpleWhereFields("U_ItemCode");

            using (var recordset = manager.ExecuteSimpleParameters(itemCode))
            {
                if (recordset.RecordCount == 0)
                {
                    return "";
                }

                return recordset.Fields.Item("Code").Value;
            }
        }

        private string GetRoutingCode(string rtgCode)
        {
            CylaLia.Core.DI.Database.QueryManager manager = new CylaLia.Core.DI.Database.QueryManager();
            manager.SimpleTableName = "@DORBEFEN_ORTG";
            manager.SetSimpleResultFields("Code");
            manager.SetSimpleWhereFields("U_RtgCode");

            using (var recordset = manager.ExecuteSimpleParameters(rtgCode))
            {
                if (recordset.RecordCount == 0)
                {
                    return "";
                }

                return recordset.Fields.Item("Code").Value;
            }
        }
    }
}
