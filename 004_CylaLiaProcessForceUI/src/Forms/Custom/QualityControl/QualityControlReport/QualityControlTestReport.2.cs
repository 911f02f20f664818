/*
 * Prepares the quality control test report form when it loads. It gives each of the two property
 * matrices one starting row and sets two status combo boxes to show descriptions only. It then
 * fills a warehouse data table from a query, sets up that table's grid columns, ticks every
 * warehouse row in the Select column and puts translated captions on the mapped columns. Any setup
 * error is shown on the status bar and registered instead of being thrown. The finally block makes
 * the form visible and unfreezes it, even after a failure. Two static dictionaries map item IDs to
 * database fields and grid column IDs to translation keys.
 */
using System;
using System.Collections.Generic;
using Application = SAPbouiCOM.Application;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.Menu;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using IMatrix = SAPbouiCOM.IMatrix;
using CylaLia.Core.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Forms.Delegates;
using CylaLia.Core.ChooseFromList;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Authorizations;
using CylaLia.Core.Translations;
using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using FileInfo = System.IO.FileInfo;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlReport
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/QualityControlReport/DORBEFEN_QualityControlTestReport.xml", new string[] { "DORBEFEN_QCTREP" }, RequiredLicenceType.Module_ProductionAndQualityCheck, ItemType.User)]
    partial class QualityControlTestReport : AbstractFormInitializer
    {
        // Each _f/_t pair of item IDs maps to the same database field name, so both items of a
        // pair resolve to one column.
        public static Dictionary<string, string> ItemUidToDbFieldMapping
                                        = new Dictionary<string, string>() 
                                        {
                                              { "itemCode_f", "ItemCode"},
                                              { "itemCode_t", "ItemCode"},
                                              { "batch_f", "BatchNum"},
                                              { "batch_t", "BatchNum"}
                                        };

        public static string FromSuffix { get { return _fromSuffix; } }
        public static string ToSuffix { get { return _toSuffix; } }

        internal class Controls
        {
            public Controls()
            {
                
            }
        }
        public class DataSources
        {
            public DataSources()
            {
            	
            }
            public struct ItemProperties
            {

                internal class UserDataSources
                {
                	public UserDataSources()
                	{
                		
                	}
                }
            }
        }
        public class TestResults
        {
            public TestResults()
            {
            	
            }
            public class Properties
            {
                public Properties()
                {
                	
                }
                public class Columns
                {
                    public Columns()
                    {
                    	
                    }
                }
            }
        }
        public class Details
        {
            public Details()
            {        		
        	}
            public class Batches
            {
                public Batches()
                {
                }
            }
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public QualityControlTestReport(Application application) : base(application) {}
        
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing holds back redraws while the controls change; the finally block
                // unfreezes the form whatever happens here.
                form.Freeze(true);
                // The as-cast yields null if the item is not a matrix; AddRow would then throw,
                // and the catch below handles it.
                IMatrix itemProperties = (form.Items.Item("ItPropMtx").Specific as Matrix);
                IMatrix testProperties = (form.Items.Item("TsPropMtx").Specific as Matrix);

                // AddRow(1, -1) appends a single row at the end, so each matrix starts with one
                // row to fill in.
                itemProperties.AddRow(1, -1);
                testProperties.AddRow(1, -1);

                InitializeComboBoxControls(form);

                DataTable whsDataTable = form.DataSources.DataTables.Item("whsDataTable");
                // The table is filled before the Select cells are set, because SetColumnData only
                // walks the rows the query returned; with zero rows nothing is ticked.
                GetWhsData(whsDataTable);

                Grid whsGrid = form.Items.Item("wrhouses").Specific as Grid;
                SetGridState(whsGrid);

                DataColumn selectColumn = whsDataTable.Columns.Item("Select");
                // "Y" is the checked value of the checkbox column, so every warehouse starts
                // selected.
                SetColumnData(selectColumn, "Y");
                SetGridColumnTranslation(whsGrid);
            }
            catch(Exception ex)
            {
                // The exception message is passed as the argument of the translated error text;
                // the exception is not rethrown, so the form still opens.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true,ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        private void InitializeComboBoxControls(Form form)
        {
            // The combo boxes are only changed when the form's type matches this initializer's
            // FormTypeEx.
            if (form.TypeEx == FormTypeEx)
            {
                ((ComboBox)form.Items.Item("U_Status").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
                ((ComboBox)form.Items.Item("U_TStatus").Specific).ExpandType = BoExpandType.et_DescriptionOnly;
            }
        }
        // AffectsFormMode is turned off on the three visible columns, so ticking or sorting them
        // does not change the form's mode. Code and name stay read-only and sortable, and only
        // Select can be edited.
        private void SetGridState(Grid whsGrid)
        {
            GridColumn rowHeadersColumn = whsGrid.Columns.Item("RowsHeader");
            SetColumnVisible(rowHeadersColumn, false);

            GridColumn selectColumn = whsGrid.Columns.Item("Select");
            selectColumn.AffectsFormMode = false;
            SetColumnType(selectColumn, BoGridColumnType.gct_CheckBox);


            GridColumn whsCodeColumn = whsGrid.Columns.Item("WhsCode");
            whsCodeColumn.AffectsFormMode = false;
            SetColumnEditable(whsCodeColumn, false);
            SetColumnSortable(whsCodeColumn, true);
            // The code column is cast to EditTextColumn so a linked object type can be set on it;
            // a column of another type would give null here.
            SetColumnLinkedObjectWarehouse(whsCodeColumn);


            GridColumn whsNameColumn = whsGrid.Columns.Item("WhsName");
            whsNameColumn.AffectsFormMode = false;
            SetColumnEditable(whsNameColumn, false);
            SetColumnSortable(whsNameColumn, true);
        }
        private void SetGridColumnTranslation(Grid whsGrid)
        {
            // Columns without an entry in the mapping keep their existing caption.
            foreach (GridColumn column in whsGrid.Columns)
            {
                string columnId = column.UniqueID;

                if (TryGetValue(columnId))
                {
                    string translatedColumnName = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[columnId]);
                    column.TitleObject.Caption = translatedColumnName;
                }
            }
        }
        private void SetColumnLinkedObjectWarehouse(GridColumn whsCodeColumn)
        {
            var itemcodeColumn = (whsCodeColumn as EditTextColumn);
            itemcodeColumn.LinkedObjectType = "64"; 
        }
        // Writes the same value into every cell of the data column. The row count is read once
        // before the loop, and an empty table is left as it is.
        private void SetColumnData(DataColumn selectColumn, string value)
        {
            DataCells cells = selectColumn.Cells;
            for (int ix = 0, limit = cells.Count; ix < limit; ++ix)
            {
                cells.Item(ix).Value = value;

            }
        }
        private void GetWhsData(DataTable whsDataTable)
        {
            whsDataTable.ExecuteQuery(whsQuery);
        }
        
        // Only checks that a key exists; the caller then reads the translation key by indexing the
        // dictionary.
        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // The keys must match the grid column IDs used in SetGridState for their captions to be
        // translated.
        public static Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>() 
                                        {
                                              { "Select", "CloseManufacturingOrderSelectionCriteriaSelectColumn"},
                                              { "WhsCode", "CloseManufacturingOrderSelectionCriteriaWhsCodeColumn"},
                                              { "WhsName", "CloseManufacturingOrderSelectionCriteriaWhsNameColumn"}
                                        };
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
    }
}
