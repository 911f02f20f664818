/*
 * Sets up the first step of the quality-control test creation wizard. It fills a data table with
 * one constant row per supported document type through a generated SQL query, then checks every
 * row and configures the grid's column types, widths, visibility and translated captions. It also
 * defaults both required-date fields to today, styles the header pictures and labels, and finally
 * resizes the form on a background thread so it is never smaller than its original size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Extensions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Generators;
using static CylaLia.ProcessForce.API.Generators.QCTestDocumentsGenerator;
using SAPbouiCOM;
using Funcs = CylaLia.ProcessForce.API.Functions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm
{
    [LoadForm("DORBEFEN_QCTestWiz", "UI/Forms/Custom/QualityControl/QualityControlTestsCreationWizard/DORBEFEN_QualityControlTestsCreationWizardForm.xml", new string[] { "DORBEFEN_QCTestWiz" }, RequiredLicenceType.CylaLiaProcessForceComplete, RequiredLicenceType.CylaLiaProcessForceHR)]
    public partial class QualityControlTestsCreationWizardForm : AbstractFormInitializer
    {
        // Keys are grid column UniqueIDs and values are translation message keys; columns absent
        // here keep their XML captions, and DocumentType and DocumentTypeDescription share one
        // message.
        private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>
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

        // Built lazily on first access and cached in a static field, so every later call, from any
        // form instance, returns the same list with one entry per supported type in the
        // generator's order.
        internal static List<DocumentProperties> DocumnentPropertyList
        {
            get
            {
                if (documnentPropertyList == null)
                {
                    documnentPropertyList = new List<DocumentProperties>();
                    foreach (var supportedDocumentType in QCTestDocumentsGenerator.SupportedAutoCreateTestDocumentsTypes)
                    {
                        documnentPropertyList.Add(QCTestDocumentsGenerator.GetDocumentPropertiesByDocumentType(supportedDocumentType));
                    }
                }
                return documnentPropertyList;
            }
        }

        public QualityControlTestsCreationWizardForm(Application application) : base(application)
        {
        }

        // The data table is filled before the grid is configured because the column UniqueIDs
        // looked up below ("Selected", "Transaction" and so on) match the aliases that
        // GetDocumentTypesQuery produces.
        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            //Configure Grid Documents
            DataTable docTypeDataTable = form.DataSources.DataTables.Item("docTypeDataTable");
            GetDocumentTypesData(docTypeDataTable);
            Grid firstStepGrid = form.Items.Item("DocTypes").Specific as Grid;

            SetGridStateDocTypes(firstStepGrid);
            // The query returns an empty "Selected" value, so this marks every document type as
            // checked by default.
            SetColumnData(docTypeDataTable.Columns.Item("Selected"), "Y");
            SetGridColumnsTranslation(firstStepGrid);
            UserDataSources dataSources = form.DataSources.UserDataSources;

            try
            {
                // The time part is dropped and the value is written as yyyyMMdd, the form both
                // date sources receive; any failure is swallowed so a missing data source does not
                // stop initialization.
                DateTime today = DateTime.Now;
                today = today.Date;
                string todayDateString = today.ToString("yyyyMMdd");
                dataSources.Item("reqDate_f").ValueEx = todayDateString;
                dataSources.Item("reqDate_t").ValueEx = todayDateString;
            }
            catch (Exception)
            {
            }

            //Configure Pictures
            PictureBox pictBox2 = form.Items.Item("PictBox2").Specific as PictureBox;
            pictBox2.Picture = "WIZARD_RM_HEADER_STEP";

            PictureBox pictBox1 = form.Items.Item("PictBox1").Specific as PictureBox;
            pictBox1.Picture = "WIZARD_RM_HEADER_STEP";

            Item LBL1 = form.Items.Item("bLbl1");
            Item LBL2 = form.Items.Item("bLbl2");
            Item sLBL1 = form.Items.Item("sLbl1");
            Item sLBL2 = form.Items.Item("sLbl2");

            // 0xffffff is white in both RGB and BGR order.
            LBL1.BackColor = 0xffffff;
            LBL2.BackColor = 0xffffff;
            sLBL1.BackColor = 0xffffff;
            sLBL2.BackColor = 0xffffff;
            // Releases the COM wrappers taken here; the form itself is still used by the thread
            // below and is not released.
            Memory.ReleaseComObject(dataSources, pictBox1, pictBox2, LBL1, LBL2, sLBL1, sLBL2);
            form.Freeze(false);
            // After a 10 ms pause the form is grown to at least originalXmlWidth by
            // originalXmlHeight, keeping any larger size: with an original height of 500, a height
            // of 400 becomes 500 while 600 stays 600.
            new Thread(() =>
            {
                var frozen = false;
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);
                    frozen = true;
                    var newHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    var newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(newWidth, newHeight);
                    form.Freeze(false);
                    frozen = false;
                }
                catch
                {
                    // Unfreezes only when the failure happened after Freeze(true), and ignores a
                    // second failure so the background thread never throws.
                    if (frozen)
                    {
                        try
                        {
                            form.Freeze(false);
                        }
                        catch
                        {
                        }
                    }
                }
            }).Start();
        }

        // Writes the same value into every row of the column; an empty table leaves it unchanged.
        public static void SetColumnData(DataColumn selectColumn, String value)
        {
            var cells = selectColumn.Cells;
            var count = cells.Count;
            for (int i = 0; i < count; i++)
            {
                var cell = cells.Item(i);
                cell.Value = value;
            }
        }

        // A translation that still starts with "Translation" is treated as untranslated, and the
        // column keeps its existing caption.
        public static void SetGridColumnsTranslation(Grid grid)
        {
            foreach (GridColumn column in grid.Columns)
            {
                var uniqueId = column.UniqueID;
                if (TryGetValue(uniqueId))
                {
                    var translatedValue = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[uniqueId]);
                    if (!translatedValue.StartsWith("Translation"))
                    {
                        column.TitleObject.Caption = translatedValue;
                    }

                }
            }
        }

        // Despite its name this only checks whether the column has a mapping and returns no value.
        static bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // Expects the grid to contain all five named columns; the hidden DocumentType and
        // TransactionType columns stay in the data table for later use.
        private void SetGridStateDocTypes(Grid grid)
        {
            GridColumn selectColumn = grid.Columns.Item("Selected");
            SetColumnType(selectColumn, BoGridColumnType.gct_CheckBox);
            selectColumn.Width = 80;

            GridColumn documentTypeDescription = grid.Columns.Item("DocumentTypeDescription");
            SetColumnEditable(documentTypeDescription, false);
            SetColumnSortable(documentTypeDescription, true);
            documentTypeDescription.Width = 150;

            GridColumn transaction = grid.Columns.Item("Transaction");
            SetColumnEditable(transaction, false);
            SetColumnSortable(transaction, true);
            transaction.Width = 500;

            SetColumnVisible(grid.Columns.Item("DocumentType"), false);
            SetColumnVisible(grid.Columns.Item("TransactionType"), false);
        }

        // Makes the column header clickable for sorting.
        public static void SetColumnSortable(GridColumn whsCodeColumn, bool sortable)
        {
            whsCodeColumn.TitleObject.Sortable = sortable;
        }

        public static void SetColumnVisible(GridColumn column, bool isVisible)
        {
            column.Visible = isVisible;
        }

        public static void SetColumnEditable(GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }

        public static void SetColumnType(GridColumn selectColumn, BoGridColumnType columnType)
        {
            selectColumn.Type = columnType;
        }

        // Builds one constant SELECT per document type and joins them with UNION ALL, so two types
        // give "SELECT ...\nUNION ALL\nSELECT ...". On HANA each SELECT needs FROM DUMMY because a
        // SELECT without a table is not accepted there; other databases get no FROM clause.
        private string GetDocumentTypesQuery()
        {
            List<string> queryList = new List<string>();
            foreach (var properties in DocumnentPropertyList)
            {
                queryList.Add($@"SELECT N'' ""Selected"", N'{EscapeSqlLiteral(properties.DocumentType)}' ""DocumentType"", N'{EscapeSqlLiteral(properties.DocumentTypeDescription)}' ""DocumentTypeDescription"", N'{EscapeSqlLiteral(properties.TransactionTypeDescription)}' ""Transaction"", N'{EscapeSqlLiteral(properties.TransactionType)}' ""TransactionType""{(ConnectionHolder.DbType == DatabaseType.HANA ? " FROM DUMMY" : "")}");
            }

            return string.Join("\nUNION ALL\n", queryList);
        }

        // Doubles single quotes so the value fits inside an N'...' literal, turning a'b into a''b;
        // a null value becomes an empty string through Convert.ToString.
        private static string EscapeSqlLiteral(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        // ExecuteQuery replaces the data table's columns and rows with the query result.
        private void GetDocumentTypesData(DataTable dataTable)
        {
            var query = GetDocumentTypesQuery();
            dataTable.ExecuteQuery(query);
        }
    }
}
