/*
 * Fills and refreshes the costed bill of materials form: combo boxes, header totals, batch size
 * fields and the level columns of the data matrix. The refresh methods read item, revision and
 * costing figures from DataManager.Data and write them as strings into the form's user data
 * sources. InitializeMatrixColumns builds an XML batch-action string from a template, level-column
 * fragments and translated headers, then loads it into the application. InitializeFormHeader fills
 * the combo boxes through LoadValidValues. Every COM object a method obtains is released in a
 * finally block, in reverse order of acquisition.
 */
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    using API.DynamicCosting.CostedBillOfMaterials.Data;
    using Core.DI.Tools;
    using Core.Translations;
    using Database;
    using PostSharp.Patterns.Diagnostics;
    using System;
    using System.Collections.Generic;
    using CoreBase = Core.Connection.ConnectionHolder;

    internal partial class CostedBillOfMaterialsGuiManager
    {
        /// <summary>
        /// Recalculates the batch size for the current item and revision and writes the same value
        /// into both OrgBtcSize and BatchSize, so the original and editable fields match
        /// afterwards.
        /// </summary>
        internal void RefreshOriginalBatchSize(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSources dataSources = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
            SAPbouiCOM.UserDataSource cstCatCode = userDataSources.Item("CstCatCode");
            SAPbouiCOM.UserDataSource orgBtcSize = userDataSources.Item("OrgBtcSize");
            SAPbouiCOM.UserDataSource batchSize = userDataSources.Item("BatchSize");
            SAPbouiCOM.UserDataSource calcType = userDataSources.Item("CalcType");
            try
            {
                string allOrOne = string.Empty;
                // The cost category comes from the form's CstCatCode data source, not from
                // this.CostCategoryCode. A CalcType of "D" passes true; any other value, including
                // an empty one, passes false.
                double calculatedBatchSize = this.GetBatchSize(DataManager.Data.ItemCode, DataManager.Data.RevisionCode, cstCatCode.ValueEx, calcType.ValueEx == "D" ? true : false);
                // Invariant culture keeps the decimal point independent of the user's locale, so
                // 1.5 is written as "1.5" and never as "1,5".
                allOrOne = calculatedBatchSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
                orgBtcSize.ValueEx = allOrOne;
                batchSize.ValueEx = allOrOne;
            }
            finally
            {
                Memory.ReleaseComObject(calcType);
                Memory.ReleaseComObject(batchSize);
                Memory.ReleaseComObject(orgBtcSize);
                Memory.ReleaseComObject(cstCatCode);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
        /// <summary>
        /// Writes costing totals, their shares of the total and the batch size into the form's user
        /// data sources, then shows a summary on the status bar. A null currentForm falls back to
        /// this.Form.
        /// </summary>
        internal void RefreshTotalsAndBatchSize(bool batchSizeChanged, SAPbouiCOM.Form currentForm = null)
        {
            SAPbouiCOM.DataSources dataSources = (currentForm ?? this.Form).DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
            SAPbouiCOM.UserDataSource calcType = userDataSources.Item("CalcType");
            // Each key must name an existing user data source on the form, because the loop below
            // looks every key up with Item(key). The four percentage entries relate each cost
            // component to TcTotal.
            Dictionary<string, double> costValues = new Dictionary<string, double>
            {
                { "TcMaterial", DataManager.Data.Costing.TcMaterial },
                { "TcResource", DataManager.Data.Costing.TcResources },
                { "TcFixed", DataManager.Data.Costing.TcFixedOverHead },
                { "TcVariable", DataManager.Data.Costing.TcVariableOverHead },
                { "TcTotal", DataManager.Data.Costing.TcTotal },
                { "TotalValue", DataManager.Data.TotalValue },
                { "TcMatPrc", GetPercentage(DataManager.Data.Costing.TcMaterial, DataManager.Data.Costing.TcTotal) },
                { "TcResPrc", GetPercentage(DataManager.Data.Costing.TcResources, DataManager.Data.Costing.TcTotal) },
                { "TcFixPrc", GetPercentage(DataManager.Data.Costing.TcFixedOverHead, DataManager.Data.Costing.TcTotal) },
                { "TcVarPrc", GetPercentage(DataManager.Data.Costing.TcVariableOverHead, DataManager.Data.Costing.TcTotal) },
            };
            // With batchSizeChanged, the batch size already held in DataManager.Data is shown as
            // both current and original. Otherwise both fields get a value recalculated with
            // this.CostCategoryCode and the CalcType rule ("D" gives true).
            if (batchSizeChanged)
            {
                costValues.Add("BatchSize", DataManager.Data.BatchSize);
                costValues.Add("OrgBtcSize", DataManager.Data.BatchSize);
            }
            else
            {
                costValues.Add("BatchSize", this.GetBatchSize(DataManager.Data.ItemCode, DataManager.Data.RevisionCode, this.CostCategoryCode, calcType.ValueEx == "D" ? true : false));
                costValues.Add("OrgBtcSize", this.GetBatchSize(DataManager.Data.ItemCode, DataManager.Data.RevisionCode, this.CostCategoryCode, calcType.ValueEx == "D" ? true : false));
            }
            try
            {
                foreach (string key in costValues.Keys)
                {
                    // Each data source is released in its own finally right after its value is
                    // written, so only one extra COM reference is held per loop iteration.
                    SAPbouiCOM.UserDataSource udfs = userDataSources.Item(key);
                    try
                    {
                        udfs.ValueEx = CostedManufacturingOrder.Data.DataManager.ToLongString(costValues[key]);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(udfs);
                    }
                }
                // The status bar text uses the price format settings, unlike the data sources
                // above, and always reports DataManager.Data.BatchSize, even when the fields just
                // received a recalculated batch size.
                CoreBase.Application.StatusBar.SetText(Translation.GetTranslatedMessage("CostedBomBatchSizeSummary",
                    DataManager.Data.BatchSize.ToString(PriceDecimalFormat, PriceNumberFormat),
                    DataManager.Data.Costing.TcMaterial.ToString(PriceDecimalFormat, PriceNumberFormat),
                    DataManager.Data.Costing.TcResources.ToString(PriceDecimalFormat, PriceNumberFormat),
                    DataManager.Data.Costing.TcFixedOverHead.ToString(PriceDecimalFormat, PriceNumberFormat),
                    DataManager.Data.Costing.TcVariableOverHead.ToString(PriceDecimalFormat, PriceNumberFormat),
                    DataManager.Data.Costing.TcTotal.ToString(PriceDecimalFormat, PriceNumberFormat)),
                     SAPbouiCOM.BoMessageTime.bmt_Short,
                     SAPbouiCOM.BoStatusBarMessageType.smt_Success);
            }
            finally
            {
                Memory.ReleaseComObject(calcType);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Loads the matrix from its data source, then removes every column of the DataMtx matrix
        /// so that a new column layout can be loaded.
        /// </summary>
        private void RemoveMatrixColumns()
        {
            SAPbouiCOM.Items items = this.Form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix matrix = ((SAPbouiCOM.Matrix)item.Specific);
            SAPbouiCOM.Columns columns = matrix.Columns;
            try
            {
                matrix.LoadFromDataSourceEx(true);
                if (columns.Count > 0)
                {
                    // Removing from the last index down keeps the remaining indices valid; with
                    // three columns the order is 2, 1, 0. Removing index 0 first would shift the
                    // later columns down.
                    for (int i = columns.Count - 1; i >= 0; i--)
                    {
                        columns.Remove(i);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// When removeColumns is true, the existing matrix columns are removed before the new
        /// layout is loaded.
        /// </summary>
        internal void InitializeMatrixColumns(bool removeColumns)
        {
            if (removeColumns)
            {
                this.RemoveMatrixColumns();
            }
            // The template receives the form ID as {0} and the level-column XML as {1}.
            // Translations keyed "2" to "42" fill placeholders {2} to {42} in the same order, so
            // the key string matches its placeholder number.
            string batchActions = string.Format(XmlData.MatrixControlAdd,
                this.FormId,
                this.GetMatrixColumnsXml(),
                ColumnTranslations["2"],
                ColumnTranslations["3"],
                ColumnTranslations["4"],
                ColumnTranslations["5"],
                ColumnTranslations["6"],
                ColumnTranslations["7"],
                ColumnTranslations["8"],
                ColumnTranslations["9"],
                ColumnTranslations["10"],
                ColumnTranslations["11"],
                ColumnTranslations["12"],
                ColumnTranslations["13"],
                ColumnTranslations["14"],
                ColumnTranslations["15"],
                ColumnTranslations["16"],
                ColumnTranslations["17"],
                ColumnTranslations["18"],
                ColumnTranslations["19"],
                ColumnTranslations["20"],
                ColumnTranslations["21"],
                ColumnTranslations["22"],
                ColumnTranslations["23"],
                ColumnTranslations["24"],
                ColumnTranslations["25"],
                ColumnTranslations["26"],
                ColumnTranslations["27"],
                ColumnTranslations["28"],
                ColumnTranslations["29"],
                ColumnTranslations["30"],
                ColumnTranslations["31"],
                ColumnTranslations["32"],
                ColumnTranslations["33"],
                ColumnTranslations["34"],
                ColumnTranslations["35"],
                ColumnTranslations["36"],
                ColumnTranslations["37"],
                ColumnTranslations["38"],
                ColumnTranslations["39"],
                ColumnTranslations["40"],
                ColumnTranslations["41"],
                ColumnTranslations["42"]);

            // The assembled XML is passed by reference to the application, which applies the batch
            // actions to the form identified by FormId.
            CoreBase.Application.LoadBatchActions(ref batchActions);
        }
        /// <summary>
        /// Builds one level-column fragment per depth level by formatting MatrixLevelColumn with
        /// the level number. A DepthLevel of 3 yields three fragments for levels 1, 2 and 3; a
        /// DepthLevel of 0 or less yields an empty string.
        /// </summary>
        private string GetMatrixColumnsXml()
        {
            string matrixColumnsXml = "";
            string columnXml = XmlData.MatrixLevelColumn;
            for (int i = 1; i <= this.DepthLevel; i++)
            {
                matrixColumnsXml += string.Format(columnXml, i);
            }
            return matrixColumnsXml;
        }

        /// <summary>
        /// Sets up the header controls in this order: the revision, cost category, calculation
        /// type, warehouse and routing combo boxes, then the user data sources.
        /// </summary>
        private void InitializeFormHeader()
        {
            InitializeRevisions();
            InitializeCostCategories();
            InitializeCalculationType();

            InitializeWarehouses();
            InitializeRoutings();
            InitializeUserDataSources();
        }

        /// <summary>
        /// Empties the list by removing index 0 until Count is 0, then adds each pair with the key
        /// as value and the dictionary value as description, in enumeration order. An empty
        /// dictionary leaves the combo box without entries.
        /// </summary>
        private void LoadValidValues(SAPbouiCOM.ValidValues validValues, Dictionary<string, string> values)
        {
            while (validValues.Count > 0)
            {
                validValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            foreach (KeyValuePair<string, string> keyValue in values)
            {
                validValues.Add(keyValue.Key, keyValue.Value);
            }
        }

        /// <summary>
        /// Lists the revisions of the current item, fetched with the manager's token and
        /// DataManager.Data.ItemCode.
        /// </summary>
        private void InitializeRevisions()
        {

            SAPbouiCOM.Items items = this.Form.Items;
            SAPbouiCOM.Item item = items.Item("RevCodeCmb");
            SAPbouiCOM.ComboBox comboBox = ((SAPbouiCOM.ComboBox)item.Specific);
            SAPbouiCOM.ValidValues validValues = comboBox.ValidValues;
            try
            {
                // Description-only expansion makes the combo box show the dictionary values rather
                // than the keys.
                comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                LoadValidValues(validValues, CostedBillOfMaterialsDataManager.GetRevisions(this.Token, DataManager.Data.ItemCode));
            }
            finally
            {
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        private void InitializeCostCategories()
        {
            SAPbouiCOM.Items items = this.Form.Items;
            SAPbouiCOM.Item item = items.Item("CostCatCmb");
            SAPbouiCOM.ComboBox comboBox = ((SAPbouiCOM.ComboBox)item.Specific);
            SAPbouiCOM.ValidValues validValues = comboBox.ValidValues;
            try
            {
                comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                // Cost categories are fetched without an item code or token, so the list does not
                // depend on the current item.
                LoadValidValues(validValues, CostedBillOfMaterialsDataManager.GetCostCategories());
            }
            finally
            {
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Only sets the display mode; no valid values are loaded for this combo box here.
        /// </summary>
        private void InitializeCalculationType()
        {
            SAPbouiCOM.Items items = this.Form.Items;
            SAPbouiCOM.Item item = items.Item("ClcTypeCmb");
            SAPbouiCOM.ComboBox comboBox = ((SAPbouiCOM.ComboBox)item.Specific);
            try
            {
                comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Lists the warehouses for the current item, fetched the same way as the revisions, with
        /// the token and DataManager.Data.ItemCode.
        /// </summary>
        private void InitializeWarehouses()
        {
            SAPbouiCOM.Items items = this.Form.Items;
            SAPbouiCOM.Item item = items.Item("WhsCodeCmb");
            SAPbouiCOM.ComboBox comboBox = ((SAPbouiCOM.ComboBox)item.Specific);
            SAPbouiCOM.ValidValues validValues = comboBox.ValidValues;
            try
            {
                comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                LoadValidValues(validValues, CostedBillOfMaterialsDataManager.GetWarehouses(this.Token, DataManager.Data.ItemCode));
            }
            finally
            {
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
