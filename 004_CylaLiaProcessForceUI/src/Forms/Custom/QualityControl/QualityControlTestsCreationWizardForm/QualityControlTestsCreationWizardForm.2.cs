/*
 * Sets up the starting state of a wizard form for creating quality control test documents. It
 * fills a grid of supported document types from a query built in memory and ticks every row. It
 * also hides two code columns, applies translated column captions, sets two date fields to today
 * and styles the header pictures and labels. The document-type list is built once into a static
 * cache and shared by every instance of the form. After the form is unfrozen, a separate thread
 * resizes it so it is no smaller than originalXmlWidth by originalXmlHeight.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Generators;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm
{
    [LoadForm("DORBEFEN_QCTestWiz", "UI/Forms/Custom/QualityControl/QualityControlTestsCreationWizard/DORBEFEN_QualityControlTestsCreationWizardForm.xml", new string[] { "DORBEFEN_QCTestWiz" }, RequiredLicenceType.ProcessForce | RequiredLicenceType.QualityModule, RequiredLicenceType.ProcessForce)]
    public class QualityControlTestsCreationWizardForm : AbstractFormInitializer
    {
        // Cache filled lazily by DocumnentPropertyList; null until the first read, then reused for
        // the life of the process.
        private static List<QCTestDocumentsGenerator.DocumentProperties> documnentPropertyList;

        // Maps grid column UniqueIDs to translation message keys; columns absent here keep the
        // caption from the form XML. DocumentType and DocumentTypeDescription share one key.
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

        #region UI
        internal static List<QCTestDocumentsGenerator.DocumentProperties> DocumnentPropertyList
        {
            get
            {
                // Built on first access with one entry per supported type, in the generator's
                // order, which becomes the grid's row order.
                if (documnentPropertyList == null)
                {
                    documnentPropertyList = new List<QCTestDocumentsGenerator.DocumentProperties>();
                    foreach (var documentType in QCTestDocumentsGenerator.SupportedAutoCreateTestDocumentsTypes)
                    {
                        documnentPropertyList.Add(QCTestDocumentsGenerator.GetDocumentPropertiesByDocumentType(documentType));
                    }
                }
                return documnentPropertyList;
            }
        }

        public QualityControlTestsCreationWizardForm(Application application) : base(application) { }

        // The data table must be filled before the grid columns are configured and ticked, because
        // those columns only exist once the query result has been loaded.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                var f = form;
                f.Freeze(true);
                var docTypeDataTable = f.DataSources.DataTables.Item("docTypeDataTable");
                GetDocumentTypesData(docTypeDataTable);

                var gDocTypes = f.Items.Item("DocTypes").Specific as Grid;
                SetGridStateDocTypes(gDocTypes);

                // The query returns an empty Selected value, so writing "Y" into each cell makes
                // every document type start out selected.
                SetColumnData(docTypeDataTable.Columns.Item("Selected"), "Y");
                SetGridColumnsTranslation(gDocTypes);

                //initialize datasources
                var userDataSources = f.DataSources.UserDataSources;
                // Date defaults sit in their own try so that a failure here is ignored and the
                // pictures and labels below are still set. The yyyyMMdd text is the form ValueEx
                // takes for date data sources.
                try
                {
                    var dt = DateTime.Now.Date;
                    var today = dt.ToString("yyyyMMdd");
                    userDataSources.Item("reqDate_f").ValueEx = today;
                    userDataSources.Item("reqDate_t").ValueEx = today;
                }
                catch (Exception) { }
                //set arow icon
                var picBox = f.Items.Item("PictBox2").Specific as PictureBox;
                picBox.Picture = "WIZARD_RM_HEADER_STEP";
                var picBox1 = f.Items.Item("PictBox1").Specific as PictureBox;
                picBox1.Picture = "WIZARD_RM_HEADER_STEP";

                var label1 = f.Items.Item("bLbl1");
                var label2 = f.Items.Item("bLbl2");
                var label3 = f.Items.Item("sLbl1");
                var label4 = f.Items.Item("sLbl2");
                label1.BackColor = 16777215;
                label2.BackColor = 16777215;
                label3.BackColor = 16777215;
                label4.BackColor = 16777215;
                // Releases the COM wrappers that are no longer needed; the form, grid and data
                // table are not in this list.
                Memory.ReleaseComObject(new object[] { userDataSources, picBox1, picBox, label1, label2, label3, label4 });
                f.Freeze(false);
                //do not chaneg window size for main menu - crash
                ThreadStart starter = delegate
                {
                    try
                    {
                        // Runs on its own thread after a 10 ms pause, so InitializeForm returns
                        // before the resize happens; any exception inside is swallowed.
                        Thread.Sleep(10);
                        f.Freeze(true);
                        // Each dimension only grows: with Height 300 and originalXmlHeight 450 the
                        // new height is 450, while a Height of 500 stays 500.
                        var height = f.Height < this.originalXmlHeight ? this.originalXmlHeight : f.Height;
                        var width = f.Width < this.originalXmlWidth ? this.originalXmlWidth : f.Width;
                        f.Resize(width, height);
                        f.Freeze(false);
                    }
                    catch { }
                };
                Thread t = new Thread(starter);
                t.Start();
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region UI logic

        // Overwrites every cell of the column with the same value; a table with zero rows is left
        // unchanged.
        public static void SetColumnData(DataColumn selectColumn, string value)
        {
            var cells = selectColumn.Cells;
            var size = cells.Count;
            for (int i = 0; i < size; i++)
            {
                DataCell cell = cells.Item(i);
                cell.Value = value;
            }
        }
        public static void SetGridColumnsTranslation(Grid grid)
        {
            foreach (GridColumn column in grid.Columns)
            {
                var id = column.UniqueID;
                if (TryGetValue(id))
                {
                    var value = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[id]);
                    // The translated text is only used when it does not begin with "Translation";
                    // otherwise the existing caption stays.
                    if (!value.StartsWith("Translation"))
                        column.TitleObject.Caption = value;
                }
            }
        }
        // Only checks that the key exists; it does not return the mapped value.
        private static bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // Selected becomes a checkbox 80 wide, and the description and transaction columns become
        // read-only and sortable. DocumentType and TransactionType are hidden but remain in the
        // data table.
        private void SetGridStateDocTypes(Grid grid)
        {
            var selectColumn = grid.Columns.Item("Selected");
            SetColumnType(selectColumn, BoGridColumnType.gct_CheckBox);
            selectColumn.Width = 80;

            var docTypeDescColumn = grid.Columns.Item("DocumentTypeDescription");
            SetColumnEditable(docTypeDescColumn, false);
            SetColumnSortable(docTypeDescColumn, true);
            docTypeDescColumn.Width = 150;

            var trans = grid.Columns.Item("Transaction");
            SetColumnEditable(trans, false);
            SetColumnSortable(trans, true);
            trans.Width = 500;

            SetColumnVisible(grid.Columns.Item("DocumentType"), false);
            SetColumnVisible(grid.Columns.Item("TransactionType"), false);
        }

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

        #region static queries
        // Doubles single quotes so the value can sit inside an N'...' literal, so O'Neil becomes
        // O''Neil. A null value converts to an empty string.
        private static string SqlLiteral(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        // Builds one constant single-row SELECT per document type, with no table read, and joins
        // them with UNION ALL so the rows come from generator metadata. If there are two types,
        // the result is two SELECT lines with a UNION ALL line between them. An empty list gives
        // an empty string.
        private string GetDocumentTypesQuery()
        {
            var queryList = new List<string>();
            foreach (var documentPropeties in DocumnentPropertyList)
            {
                // HANA requires FROM DUMMY for a SELECT without a table, so it is appended only
                // for that database type. The empty Selected literal is set to "Y" afterwards by
                // SetColumnData.
                queryList.Add(string.Format(@"SELECT N'' ""Selected"", N'{0}' ""DocumentType"", N'{1}' ""DocumentTypeDescription"", N'{2}' ""Transaction"", N'{3}' ""TransactionType""{4}", SqlLiteral(documentPropeties.DocumentType), SqlLiteral(documentPropeties.DocumentTypeDescription), SqlLiteral(documentPropeties.TransactionTypeDescription), SqlLiteral(documentPropeties.TransactionType), (ConnectionHolder.DbType == DatabaseType.HANA ? " FROM DUMMY" : "")));
            }
            return string.Join("\nUNION ALL\n", queryList);
        }

        private void GetDocumentTypesData(DataTable dataTable)
        {
            string query = GetDocumentTypesQuery();
            // The data table takes its columns and rows from this result, which is why the column
            // IDs used in SetGridStateDocTypes must match the aliases in the query.
            dataTable.ExecuteQuery(query);
        }
        #endregion
        #endregion UI logic
        #endregion UI
    }
}
