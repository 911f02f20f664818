/*
 * Sets up the wizard form that lists the document types for which quality control tests can be
 * created automatically. InitializeForm fills the "docTypeDataTable" data table from a SQL query
 * built from the lazily cached DocumnentPropertyList: one literal row per supported document type,
 * joined with UNION ALL. It then configures the "DocTypes" grid's columns, checks every row,
 * translates the column titles and defaults both request date sources to today. Finally, a
 * background thread enlarges the form so it is never smaller than originalXmlHeight by
 * originalXmlWidth. The static column helpers each set one grid column property.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.FilterControl.Control;
using CylaLia.ProcessForce.API.Generators;
using SAPmodels.UI.Helpers;
using SAPmodels.UI.MatrixHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Helpers;
using SAPmodels.UI.MatrixHelpers.ActionResult;
using CylaLia.Core.Translations;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm
{
    [LoadForm("DORBEFEN_QCTestWiz", @"UI/Forms/Custom/QualityControl/QualityControlTestsCreationWizard/DORBEFEN_QualityControlTestsCreationWizardForm.xml", new string[] { "DORBEFEN_QCTestWiz" }, RequiredLicenceType.QualityControl, RequiredLicenceType.ProcessForce)]
    public class QualityControlTestsCreationWizardForm : AbstractFormInitializer
    {
        // Static cache shared by every instance of the form. It is filled once, on the first read
        // of DocumnentPropertyList, and is not rebuilt afterwards.
        private static List<QCTestDocumentsGenerator.DocumentProperties> documnentPropertyList;

        // Maps grid column UniqueIDs to translation message keys. Only columns actually present in
        // the grid are looked up, so extra entries are harmless. "DocumentType" and
        // "DocumentTypeDescription" share the same key.
        private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
        {
            { "Selected", "QualityControlTestsCreationWizardSelectedColumn" },
            { "ObjectType", "QualityControlTestsCreationWizardObjectTypeColumn" },
            { "TransactionType", "QualityControlTestsCreationWizardTransactionTypeColumn" },
            { "DocumentType", "QualityControlTestsCreationWizardDocumentTypeColumn" },
            { "DocumentTypeDescription", "QualityControlTestsCreationWizardDocumentTypeColumn" },
            { "BusinessPartner", "QualityControlTestsCreationWizardBusinessPartnerColumn" },
            { "DocEntry", "QualityControlTestsCreationWizardDocumentNumberColumn" },
            { "DocumentDate", "QualityControlTestsCreationWizardDocumentDateColumn" },
            { "LineNo", "QualityControlTestsCreationWizardLineNoColumn" },
            { "ItemCode", "QualityControlTestsCreationWizardItemCodeColumn" },
            { "ItemName", "QualityControlTestsCreationWizardItemNameColumn" },
            { "Revision", "QualityControlTestsCreationWizardRevisionColumn" },
            { "NumberOfObjects", "QualityControlTestsCreationWizardNumberOfObjectsColumn" },
            { "QCTestForEachObject", "QualityControlTestsCreationWizardQCTestForEachObjectColumn" },
            { "TestProtocolNo", "QualityControlTestsCreationWizardTestProtocolNoColumn" },
            { "Description", "QualityControlTestsCreationWizardDescriptionColumn" },
            { "TransactionCode", "QualityControlTestsCreationWizardTransactionCodeColumn" },
            { "Transaction", "QualityControlTestsCreationWizardTransactionColumn" }
        };

        internal static List<QCTestDocumentsGenerator.DocumentProperties> DocumnentPropertyList
        {
            get
            {
                // Builds the list only on first access. Its order follows
                // SupportedAutoCreateTestDocumentsTypes, and that order becomes the row order of
                // the grid query.
                if (documnentPropertyList == null)
                {
                    documnentPropertyList = new List<QCTestDocumentsGenerator.DocumentProperties>();
                    foreach (var item in QCTestDocumentsGenerator.SupportedAutoCreateTestDocumentsTypes)
                    {
                        documnentPropertyList.Add(QCTestDocumentsGenerator.GetDocumentPropertiesByDocumentType(item));
                    }

                }
                return documnentPropertyList;
            }
        }

        public QualityControlTestsCreationWizardForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The form stays frozen while the data table, grid and labels are changed. It is
                // unfrozen before the resize thread starts, because that thread freezes the form
                // again on its own.
                form.Freeze(true);
                var dataTable = form.DataSources.DataTables.Item("docTypeDataTable");
                // The query must run before the grid is configured and before the "Selected"
                // values are written. Otherwise the columns looked up by SetGridStateDocTypes and
                // SetColumnData would not exist yet.
                GetDocumentTypesData(dataTable);

                var grid = form.Items.Item("DocTypes").Specific as SAPbouiCOM.Grid;
                SetGridStateDocTypes(grid);

                // The query returns an empty "Selected" value for every row. This overwrites each
                // one with "Y", so all document types start checked in the checkbox column.
                SetColumnData(dataTable.Columns.Item("Selected"), "Y");
                SetGridColumnsTranslation(grid);

                var userSources = form.DataSources.UserDataSources;

                try
                {
                    // ValueEx takes the date as a yyyyMMdd string. For example, today's date
                    // becomes "20XX0315"-style text for both the from and to sources.
                    var myDateTime = DateTime.Now.Date;
                    var myDateTimeString = myDateTime.ToString("yyyyMMdd");
                    userSources.Item("reqDate_f").ValueEx = myDateTimeString;
                    userSources.Item("reqDate_t").ValueEx = myDateTimeString;

                }
                catch (Exception)
                {

                }

                var headerCell1 = form.Items.Item("PictBox2").Specific as SAPbouiCOM.PictureBox;
                headerCell1.Picture = "WIZARD_RM_HEADER_STEP";

                var headerCell2 = form.Items.Item("PictBox1").Specific as SAPbouiCOM.PictureBox;
                headerCell2.Picture = "WIZARD_RM_HEADER_STEP";

                var headerButtonsLabel1 = form.Items.Item("bLbl1");
                var headerButtonsLabel2 = form.Items.Item("bLbl2");

                var headerStepLabel1 = form.Items.Item("sLbl1");
                var headerStepLabel2 = form.Items.Item("sLbl2");

                headerButtonsLabel1.BackColor = 16777215;
                headerButtonsLabel2.BackColor = 16777215;
                headerStepLabel1.BackColor = 16777215;
                headerStepLabel2.BackColor = 16777215;

                // Releases the COM wrappers for the user data sources, pictures and labels
                // obtained above, once their properties have been set.
                Memory.ReleaseComObject(userSources, headerCell2, headerCell1, headerButtonsLabel1, headerButtonsLabel2, headerStepLabel1, headerStepLabel2);
                form.Freeze(false);

                // The resize runs on a separate thread after a 10 ms pause, rather than inline.
                // Any exception there is swallowed, so a failed resize leaves the form at its
                // current size.
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension is raised to its XML original if the form is smaller, and
                        // kept otherwise. For example, a height of 600 against an
                        // originalXmlHeight of 700 becomes 700, while a height of 800 stays 800.
                        var adjustedXmlHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var adjustedXmlWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(adjustedXmlWidth, adjustedXmlHeight);
                        form.Freeze(false);
                    }
                    catch
                    {

                    }
                }).Start();

            }
            catch (Exception)
            {

                throw;
            }

        }

        /// <summary>
        /// Sets the value for every cell in the given column.
        /// </summary>
        /// <param name="selectColumn">The column which needs to be updated.</param>
        /// <param name="value">The value to set the column to.</param>
        public static void SetColumnData(SAPbouiCOM.DataColumn selectColumn, string value)
        {
            try
            {
                // Count is read once before the loop, so rows added during the loop are not
                // visited. With zero rows, nothing is written.
                var dataCellCollection = selectColumn.Cells;
                var count = dataCellCollection.Count;
                for (int i = 0; i < count; i++)
                {
                    var dataCell = dataCellCollection.Item(i);
                    dataCell.Value = value;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Sets translated titles of the grid's columns.
        /// </summary>
        /// <param name="grid">The grid whose columns are being translated.</param>
        public static void SetGridColumnsTranslation(SAPbouiCOM.Grid grid)
        {
            try
            {
                foreach (SAPbouiCOM.GridColumn column in grid.Columns)
                {
                    var columnId = column.UniqueID;
                    // Columns whose UniqueID has no mapping keep the caption they already have.
                    if (TryGetValue(columnId))
                    {
                        var translatedColumnName = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[columnId]);
                        // If the translated text starts with "Translation", the existing caption
                        // is left in place rather than being replaced with that text.
                        if (!translatedColumnName.StartsWith("Translation"))
                        {
                            column.TitleObject.Caption = translatedColumnName;
                        }
                    }
                }

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Determines if there is a translation for the given grid column.
        /// </summary>
        /// <param name="id">Unique id of the grid column.</param>
        /// <returns>True if there is a translation, false if not.</returns>
        private static bool TryGetValue(string id)
        {
            // Only checks that the mapping has the key; it does not check whether a translation
            // exists. The text check is done by the caller in SetGridColumnsTranslation.
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        /// <summary>
        /// Configures the columns of the 'Document Types' grid.
        /// </summary>
        /// <param name="grid">The grid whose columns are configured.</param>
        private void SetGridStateDocTypes(SAPbouiCOM.Grid grid)
        {
            // The "Selected" column is switched to a checkbox here. InitializeForm later writes
            // "Y" into every cell of this column, which shows as checked.
            var selectCol = grid.Columns.Item("Selected");
            SetColumnType(selectCol, SAPbouiCOM.BoGridColumnType.gct_CheckBox);
            selectCol.Width = 80;

            var objectType = grid.Columns.Item("DocumentTypeDescription");
            SetColumnEditable(objectType, false);
            SetColumnSortable(objectType, true);
            objectType.Width = 150;

            var transactionDesc = grid.Columns.Item("Transaction");
            SetColumnEditable(transactionDesc, false);
            SetColumnSortable(transactionDesc, true);
            transactionDesc.Width = 500;

            // DocumentType and TransactionType stay in the data table for later use but are hidden
            // from the user, who sees only the description columns.
            SetColumnVisible(grid.Columns.Item("DocumentType"), false);
            SetColumnVisible(grid.Columns.Item("TransactionType"), false);
        }

        /// <summary>
        /// Change the sortable attribute of the given column.
        /// </summary>
        /// <param name="whsCodeColumn">The column whose attribute is to be changed.</param>
        /// <param name="sortable">The value to be set.</param>
        public static void SetColumnSortable(SAPbouiCOM.GridColumn whsCodeColumn, bool sortable)
        {
            try
            {
                whsCodeColumn.TitleObject.Sortable = sortable;

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Change the visible attribute of the given column.
        /// </summary>
        /// <param name="column">The column whose attribute is to be changed.</param>
        /// <param name="isVisible">The value to be set.</param>
        public static void SetColumnVisible(SAPbouiCOM.GridColumn column, bool isVisible)
        {
            try
            {
                column.Visible = isVisible;

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Change the editable attribute of the given column.
        /// </summary>
        /// <param name="column">The column whose attribute is to be changed.</param>
        /// <param name="isEditable">The value to be set.</param>
        public static void SetColumnEditable(SAPbouiCOM.GridColumn column, bool isEditable)
        {
            try
            {
                column.Editable = isEditable;

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Set the type of the given grid column.
        /// </summary>
        /// <param name="selectColumn">The column whose type is to be changed.</param>
        /// <param name="columnType">The value to be set.</param>
        public static void SetColumnType(SAPbouiCOM.GridColumn selectColumn, SAPbouiCOM.BoGridColumnType columnType)
        {
            try
            {
                selectColumn.Type = columnType;

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Gets the query for the 'Document Types' grid.
        /// </summary>
        /// <returns>The query as a string.</returns>
        private string GetDocumentTypesQuery()
        {
            List<string> stringList = new List<string>();
            foreach (QCTestDocumentsGenerator.DocumentProperties documentProperty in DocumnentPropertyList)
            {
                // Each property becomes one row of literals with no source table. On HANA a SELECT
                // needs a FROM clause, so " FROM DUMMY" is appended there; other databases get
                // nothing appended. Every value passes through EscapeSqlLiteral before being
                // placed inside N'...'.
                stringList.Add(string.Format(@"SELECT N'' ""Selected"", N'{0}' ""DocumentType"", N'{1}' ""DocumentTypeDescription"", N'{2}' ""Transaction"", N'{3}' ""TransactionType""{4}", EscapeSqlLiteral(documentProperty.DocumentType), EscapeSqlLiteral(documentProperty.DocumentTypeDescription), EscapeSqlLiteral(documentProperty.TransactionTypeDescription), EscapeSqlLiteral(documentProperty.TransactionType), CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.HANA_DB ? " FROM DUMMY" : ""));
            }
            // With two supported types the result is "SELECT ... \nUNION ALL\nSELECT ...". With
            // one type it is a single SELECT with no UNION. An empty list would give an empty
            // query string.
            return string.Join("\nUNION ALL\n", stringList); ;
        }

        private static string EscapeSqlLiteral(object value)
        {
            // Convert.ToString turns a null value into an empty string. The null check below
            // covers the case where the value's own ToString returns null.
            var text = Convert.ToString(value);
            // Doubling single quotes keeps a value inside its SQL literal; for example, O'Neil
            // becomes O''Neil.
            return text == null ? string.Empty : text.Replace("'", "''");
        }

        /// <summary>
        /// Writes data to the 'Document Types' data table.
        /// </summary>
        /// <param name="dataTable">The data table to which the data is written.</param>
        private void GetDocumentTypesData(SAPbouiCOM.DataTable dataTable)
        {
            var query = GetDocumentTypesQuery();
            // ExecuteQuery replaces the data table's contents and column set with the query
            // result, so the column names come from the aliases in the query.
            dataTable.ExecuteQuery(query);
        }
    }
}
