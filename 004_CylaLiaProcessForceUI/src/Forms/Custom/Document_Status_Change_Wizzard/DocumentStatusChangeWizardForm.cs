/*
 * Sets up a wizard form. It fills the item group and resource group combo boxes from database
 * queries, loads warehouses into a data table shown in a checkbox grid with every row preselected,
 * and sets pictures and label colors, all while the form is frozen. The query helpers release
 * their recordsets in finally blocks. After setup, a short-lived background thread enlarges the
 * form to at least the size held in the originalXmlWidth and originalXmlHeight fields.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Document_Status_Change_Wizzard
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;
    using System.Threading;

    [LoadForm("DORBEFEN_DocStaChaWiz", "UI/Forms/Custom/DocumentStatusChangeWizzard/DORBEFEN_DocumentStatusChangeWizzardForm.xml",
        new[] { "DORBEFEN_DocStaChaWiz" },
        RequiredLicenceType.DocumentStatusChangeWizzard,
        RequiredLicenceType.ProductionOrder)]
    [Log]
    public partial class DocumentStatusChangeWizardForm : AbstractFormInitializer
    {
        public DocumentStatusChangeWizardForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Freezing suspends redraws while many items change, and the finally block unfreezes
            // the form even if a lookup or query throws, so it is not left frozen.
            form.Freeze(true);
            try
            {
            var itemGroupsComboBox = form.Items.Item("itemGrp").Specific as ComboBox;
            var itemGroups = this.GetItemGroups();
            this.FillItemWithItemGroups(itemGroupsComboBox, itemGroups);
            var resourceGroupCB = form.Items.Item("rscGrp").Specific as ComboBox;
            var resourceGroups = this.GetResourceGroups();
            this.AddResourceGroups(resourceGroupCB, resourceGroups);

            // The Select cells exist only after the warehouse query has filled rows, so GetWhsData
            // must run before SetColumnData is called on that column below.
            var whsDataTable = form.DataSources.DataTables.Item("whsDataTable");
            this.GetWhsData(whsDataTable);

            var whsGrid = form.Items.Item("wrhouses").Specific as Grid;
            this.SetGridState(whsGrid);

            // Every Select cell is set to "Y", so all returned warehouses start checked; with no
            // rows, nothing changes.
            var selectColumn = whsDataTable.Columns.Item("Select");
            this.SetColumnData(selectColumn, "Y");

            var outStatusCB = form.Items.Item("outStat").Specific as ComboBox;
            outStatusCB.ExpandType = BoExpandType.et_DescriptionOnly;

            var PB2 = form.Items.Item("PictBox2").Specific as PictureBox;
            PB2.Picture = "WIZARD_RM_HEADER_STEP";

            var PB1 = form.Items.Item("PictBox1").Specific as PictureBox;
            PB1.Picture = "WIZARD_RM_HEADER_STEP";

            var bLbl1 = form.Items.Item("bLbl1");
            var bLbl2 = form.Items.Item("bLbl2");
            var bLbl3 = form.Items.Item("bLbl3");
            var sLbl1 = form.Items.Item("sLbl1");
            var sLbl2 = form.Items.Item("sLbl2");
            var sLbl3 = form.Items.Item("sLbl3");
            bLbl1.BackColor = 16777215;
            bLbl2.BackColor = 16777215;
            bLbl3.BackColor = 16777215;
            sLbl1.BackColor = 16777215;
            sLbl2.BackColor = 16777215;
            sLbl3.BackColor = 16777215;
            Memory.ReleaseComObject(PB1, PB2, bLbl1, bLbl2, bLbl3, sLbl1, sLbl2, sLbl3);
            }
            finally
            {
                form.Freeze(false);
            }

            // The resize runs on a new thread after a 10 ms pause, outside the freeze above. Each
            // dimension is raised to its original XML value only if smaller: a height of 400 with
            // originalXmlHeight 500 becomes 500, while a width of 900 with originalXmlWidth 800
            // stays 900. Any exception is swallowed, so it never reaches the caller of
            // InitializeForm.
            new Thread(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);
                    int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(width, height);
                    form.Freeze(false);
                }
                catch { }
            }).Start();
        }

        // Walks the form's item collection and returns true at the first item whose UniqueID
        // equals uniqueId, and false when none matches, including on a form with no items.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool res = false;
            var enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (((Item)enumerator.Current).UniqueID == uniqueId)
                {
                    res = true;
                    break;
                }
            }
            return res;
        }

        // Reads each row of OITB into a (code, name) pair in recordset order, converting the code
        // to a string. An empty table returns an empty list early, and any failure is rethrown
        // wrapped with a message about Material Group data.
        private System.Collections.Generic.List<System.Tuple<string, string>> GetItemGroups()
        {
            System.Collections.Generic.List<System.Tuple<string, string>> result = new System.Collections.Generic.List<System.Tuple<string, string>>();
            CTRecordset ctRecordset = null;
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "OITB";
                queryManager.SetSimpleResultFields("ItmsGrpCod", "ItmsGrpNam");
                ctRecordset =
                    queryManager.ExecuteSimpleParameters(string.Empty, new object[0]);
                if (ctRecordset.RecordCount == 0)
                    return result;
                while (!ctRecordset.EoF)
                {
                    string itmsGrpCod = ctRecordset.Fields.Item("ItmsGrpCod").Value.ToString();
                    string itmsGrpNam = ctRecordset.Fields.Item("ItmsGrpNam").Value;
                    Tuple<string, string> resourceGroup = Tuple.Create(itmsGrpCod, itmsGrpNam);
                    result.Add(resourceGroup);
                    ctRecordset.MoveNext();
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Exception("Retrieving Material Group data failed.", ex);
            }
            finally
            {
                // ctRecordset is still null if the query failed before returning, so cleanup runs
                // only when a recordset was obtained, on both the early and the normal return.
                if (ctRecordset != null)
                {
                    ctRecordset.CleanMemory();
                }
            }
        }

        // The first valid value is an empty code with an empty description, placed ahead of the
        // groups, which follow in the order GetResourceGroups returned them.
        private void AddResourceGroups(ComboBox resourceGroupCB, System.Collections.Generic.List<System.Tuple<string, string>> resourceGroups)
        {
            resourceGroupCB.ValidValues.Add(string.Empty, string.Empty);
            foreach (Tuple<string, string> resourceGroup in resourceGroups)
            {
                resourceGroupCB.ValidValues.Add(resourceGroup.Item1, resourceGroup.Item2);
            }
        }

        // Uses the same read loop as GetItemGroups over @DORBEFEN_ORGR, but without the
        // empty-table shortcut or exception wrapping, so query errors propagate unchanged; the
        // recordset is still cleaned in the finally block.
        private System.Collections.Generic.List<System.Tuple<string, string>> GetResourceGroups()
        {
            CTRecordset result = null;
            try
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_ORGR";
                queryManager.SetSimpleResultFields("U_RscGrpCode", "U_RscGrpName");
                result =
                    queryManager.ExecuteSimpleParameters(string.Empty, new object[0]);
                var resourceGroupsList = new System.Collections.Generic.List<System.Tuple<string, string>>();
                while (!result.EoF)
                {
                    var resourceGroupCode = result.Fields.Item("U_RscGrpCode").Value;
                    var resourceGroupName = result.Fields.Item("U_RscGrpName").Value;
                    var resourceGroup = Tuple.Create(resourceGroupCode, resourceGroupName);
                    resourceGroupsList.Add(resourceGroup);
                    result.MoveNext();
                }
                return resourceGroupsList;
            }
            finally
            {
                if (result != null)
                {
                    result.CleanMemory();
                }
            }
        }

        // Reads the cell count once, then writes value into each cell from index 0 to count minus
        // 1.
        private void SetColumnData(DataColumn selectColumn, string value)
        {
            var cells = selectColumn.Cells;
            var cellsCount = cells.Count;
            for (int i = 0; i < cellsCount; i++)
            {
                var cell = cells.Item(i);
                cell.Value = value;
            }
        }

        // Hides the row header column, turns Select into a checkbox column, and makes the
        // warehouse code and name columns read-only and sortable. The code column also gets a
        // linked object type.
        private void SetGridState(Grid whsGrid)
        {
            var rowHeadersColumn = whsGrid.Columns.Item("RowsHeader");
            this.SetColumnVisible(rowHeadersColumn, false);

            var selectColumn = whsGrid.Columns.Item("Select");
            this.SetColumnType(selectColumn, BoGridColumnType.gct_CheckBox);

            var whsCodeColumn = whsGrid.Columns.Item("WhsCode");
            this.SetColumnEditable(whsCodeColumn, false);
            this.SetColumnSortable(whsCodeColumn, true);
            this.SetColumnLinkedObjectWarehouse(whsCodeColumn);

            var whsNameColumn = whsGrid.Columns.Item("WhsName");
            this.SetColumnEditable(whsNameColumn, false);
            this.SetColumnSortable(whsNameColumn, true);
        }

        // The as cast yields null when the column is not an EditTextColumn, and setting
        // LinkedObjectType on it would then throw a NullReferenceException.
        private void SetColumnLinkedObjectWarehouse(GridColumn whsCodeColumn)
        {
            (whsCodeColumn as EditTextColumn).LinkedObjectType = "64";
        }

        private void SetColumnSortable(GridColumn whsCodeColumn, bool sortable)
        {
            whsCodeColumn.TitleObject.Sortable = sortable;
        }

        private void SetColumnVisible(GridColumn column, bool isVisible)
        {
            column.Visible = isVisible;
        }

        private void SetColumnEditable(GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }

        private void SetColumnType(GridColumn selectColumn, BoGridColumnType columnType)
        {
            selectColumn.Type = columnType;
        }

        // Runs the SQL text held in the whsQuery field against the data table, which then holds
        // the query result.
        private void GetWhsData(DataTable whsDataTable)
        {
            whsDataTable.ExecuteQuery(this.whsQuery);
        }

        // Like AddResourceGroups, this adds an empty code and description first, then one entry
        // per item group in list order.
        private void FillItemWithItemGroups(ComboBox comboBox, System.Collections.Generic.List<System.Tuple<string, string>> itemGroups)
        {
            comboBox.ValidValues.Add(string.Empty, string.Empty);
            foreach (Tuple<string, string> itemGroup in itemGroups)
            {
                comboBox.ValidValues.Add(itemGroup.Item1, itemGroup.Item2);
            }
        }
    }
}
