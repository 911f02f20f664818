/*
 * Prepares the document status change wizard. It fills the item group and resource group combos
 * from database tables and loads warehouses into whsDataTable. It then configures the wrhouses
 * grid so every row starts selected, and sets header pictures and label colours. The order
 * matters: the warehouse query must run before the grid columns are configured and the Select
 * cells are set, since both read the columns and rows the query produced. After unfreezing, a
 * background thread enlarges the form to at least originalXmlWidth by originalXmlHeight.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections;
using System.Collections.Generic;
using RequiredLicenceType = Core.Model.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Document_Status_Change_Wizzard
{
    [LoadForm(@"UI/Forms/Custom/DocumentStatusChangeWizzard/DORBEFEN_DocumentStatusChangeWizzardForm.xml", new string[] { "DORBEFEN_DocStaChaWiz" }, RequiredLicenceType.None, RequiredLicenceType.IssueCost)]
    public partial class DocumentStatusChangeWizardForm : AbstractFormInitializer
    {
        public DocumentStatusChangeWizardForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);

            // Both combos get a blank first entry ahead of the queried groups, so an empty choice
            // is available.
            var itemGroupCB = form.Items.Item("itemGrp").Specific as ComboBox;
            var itemGroups = GetItemGroups();
            FillItemWithItemGroups(itemGroupCB, itemGroups);

            var resourceGroupCB = form.Items.Item("rscGrp").Specific as ComboBox;
            var resourceGroups = GetResourceGroups();
            AddResourceGroups(resourceGroupCB, resourceGroups);

            var whsDataTable = form.DataSources.DataTables.Item("whsDataTable");
            GetWhsData(whsDataTable);

            var whsGrid = form.Items.Item("wrhouses").Specific as Grid;
            SetGridState(whsGrid);
            var selectColumn = whsDataTable.Columns.Item("Select");
            // Sets Select to Y in every warehouse row after the column has become a checkbox, so
            // all warehouses start checked.
            SetColumnData(selectColumn, "Y");

            var allDocStatCB = (form.Items.Item("outStat").Specific as ComboBox);
            allDocStatCB.ExpandType = BoExpandType.et_DescriptionOnly;

            var bitmapColor = form.Items.Item("PictBox2").Specific as PictureBox;
            bitmapColor.Picture = "WIZARD_RM_HEADER_STEP";

            var bitmapColor2 = form.Items.Item("PictBox1").Specific as PictureBox;
            bitmapColor2.Picture = "WIZARD_RM_HEADER_STEP";

            Item button = form.Items.Item("bLbl1");
            Item button1 = form.Items.Item("bLbl2");
            Item button2 = form.Items.Item("bLbl3");
            Item button3 = form.Items.Item("sLbl1");
            Item button4 = form.Items.Item("sLbl2");
            Item button5 = form.Items.Item("sLbl3");

            // All six label items receive the same BackColor value.
            button.BackColor = 16777215;
            button1.BackColor = 16777215;
            button2.BackColor = 16777215;
            button3.BackColor = 16777215;
            button4.BackColor = 16777215;
            button5.BackColor = 16777215;

            // Releases the COM wrappers of the pictures and label items once their properties are
            // set; they are not used again in this method.
            Memory.ReleaseComObject(bitmapColor2, bitmapColor, button,
                button1, button2, button3,
                button4, button5);
            form.Freeze(false);

            // The resize runs on its own thread after a 10 ms wait. Each side keeps the larger of
            // its current and original size: height 300 with originalXmlHeight 450 becomes 450,
            // while width 800 with originalXmlWidth 600 stays 800. Any exception in it is
            // swallowed.
            var resizeThread = new System.Threading.Thread(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(10);
                    form.Freeze(true);
                    var forceHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    var forceWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(forceWidth, forceHeight);
                    form.Freeze(false);
                }
                catch { }
            });
            resizeThread.Start();
        }

        // Scans the form's items in order and returns true at the first whose UniqueID equals
        // uniqueId; it returns false when none match, including for a form with no items.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool flag = false;
            IEnumerator itemEnumerator = form.Items.GetEnumerator();
            while (itemEnumerator.MoveNext())
            {
                if (((Item)itemEnumerator.Current).UniqueID == uniqueId)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        // Reads the code and name of every OITB row into a list of pairs; the code goes through
        // ToString, while the name is taken as returned.
        private List<Tuple<string, string>> GetItemGroups()
        {
            var itemGroupList = new List<Tuple<string, string>>();
            CTRecordset recordSet = null;
            try
            {
                var queryManager = new QueryManager
                {
                    SimpleTableName = "OITB"
                };
                queryManager.SetSimpleResultFields(new[]
                {
                     "ItmsGrpCod","ItmsGrpNam"
                });

                recordSet = queryManager.ExecuteSimpleParameters();

                // An empty result returns the empty list at once; the finally block still cleans
                // the recordset.
                if (recordSet.RecordCount == 0)
                    return itemGroupList;

                while (!recordSet.EoF)
                {
                    string itemGroupCode = recordSet.Fields.Item("ItmsGrpCod").Value.ToString();
                    string itemGrouopName = recordSet.Fields.Item("ItmsGrpNam").Value;
                    var itemGroupTumple = Tuple.Create(itemGroupCode, itemGrouopName);
                    itemGroupList.Add(itemGroupTumple);
                    recordSet.MoveNext();
                }

                return itemGroupList;
            }
            catch (Exception e)
            {
                // Any failure, including one in the query, is rethrown wrapped with this message,
                // with the original as the inner exception.
                throw new Exception("Retrieving Material Group data failed.", e);
            }
            finally
            {
                recordSet?.CleanMemory();
            }
        }


        // Adds an empty value and description first, then one entry per group with the code as
        // value and the name as description.
        private void AddResourceGroups(ComboBox resourceGroupCB, List<Tuple<string, string>> resourceGroups)
        {
            resourceGroupCB.ValidValues.Add(string.Empty, string.Empty);
            foreach (var resourceGroup in resourceGroups)
            {
                resourceGroupCB.ValidValues.Add(resourceGroup.Item1, resourceGroup.Item2);
            }
        }

        // Reads U_RscGrpCode and U_RscGrpName from every row of @DORBEFEN_ORGR. Unlike
        // GetItemGroups there is no catch, so exceptions reach the caller unwrapped; the recordset
        // is cleaned in finally either way.
        private List<Tuple<string, string>> GetResourceGroups()
        {
            CTRecordset recordSet = null;
            try
            {
                var queryManager = new QueryManager
                {
                    SimpleTableName = "@DORBEFEN_ORGR"
                };
                queryManager.SetSimpleResultFields(new[]
                {
                     "U_RscGrpCode","U_RscGrpName"
                });
                recordSet = queryManager.ExecuteSimpleParameters();
                var resourceGroups = new List<Tuple<string, string>>();
                while (!recordSet.EoF)
                {
                    var resourceGroupCode = recordSet.Fields.Item("U_RscGrpCode").Value;
                    var resourceGroupName = recordSet.Fields.Item("U_RscGrpName").Value;
                    var resourceGroupTumple = Tuple.Create(resourceGroupCode, resourceGroupName);
                    resourceGroups.Add(resourceGroupTumple);
                    recordSet.MoveNext();
                }
                return resourceGroups;
            }
            finally
            {
                recordSet?.CleanMemory();
            }
        }

        // Reads the cell count once and writes the same value into each cell from index 0; a table
        // with no rows leaves the column untouched.
        private void SetColumnData(DataColumn selectColumn, string value)
        {
            var cells = selectColumn.Cells;
            var count = cells.Count;
            for (var i = 0; i < count; ++i)
            {
                var cell = cells.Item(i);
                cell.Value = value;
            }
        }

        // Hides the row header, turns Select into a checkbox, and makes WhsCode and WhsName
        // read-only but sortable by their titles.
        private void SetGridState(Grid whsGrid)
        {
            var gridColumn = whsGrid.Columns.Item("RowsHeader");
            SetColumnVisible(gridColumn, false);
            var selectColumn = whsGrid.Columns.Item("Select");
            SetColumnType(selectColumn, BoGridColumnType.gct_CheckBox);
            var whsCodeColumn = whsGrid.Columns.Item("WhsCode");
            SetColumnEditable(whsCodeColumn, false);
            SetColumnSortable(whsCodeColumn, true);
            SetColumnLinkedObjectWarehouse(whsCodeColumn);
            var whsNameColumn = whsGrid.Columns.Item("WhsName");
            SetColumnEditable(whsNameColumn, false);
            SetColumnSortable(whsNameColumn, true);
        }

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

        // Runs whsQuery into the data table; SetGridState and SetColumnData then rely on the
        // WhsCode, WhsName and Select columns it returns.
        private void GetWhsData(DataTable whsDataTable)
        {
            whsDataTable.ExecuteQuery(whsQuery);
        }

        // Works like AddResourceGroups: a blank entry first, then one value per item group code
        // with its name as description.
        private void FillItemWithItemGroups(ComboBox comboBox, List<Tuple<string, string>> itemGroups)
        {
            comboBox.ValidValues.Add(string.Empty, string.Empty);
            foreach (var itemGroup in itemGroups)
            {
                comboBox.ValidValues.Add(itemGroup.Item1, itemGroup.Item2);
            }
        }
    }
}
