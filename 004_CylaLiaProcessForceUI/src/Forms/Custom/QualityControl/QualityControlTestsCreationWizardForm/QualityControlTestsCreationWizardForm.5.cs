/*
 * Prepares the first page of a wizard that creates quality control test documents. A document-type
 * table is filled from a SQL union of literal rows, one per supported type, and the grid bound to
 * it is set up and translated. Every row is pre-selected, the request date range defaults to
 * today, and header pictures and label colours are set. After the form is unfrozen, a background
 * thread enlarges it back to at least its XML size. The list of document properties is built
 * lazily on first access and cached in a static field, and GetDocumentTypesQuery reads that list
 * to build the table.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using static CylaLia.ProcessForce.API.Generators.QCTestDocumentsGenerator;
using CylaLia.Core.Translations;
using CylaLia.Core;
using CylaLia.Core.Connection;
using System.Threading;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/QualityControlTestsCreationWizard/DORBEFEN_QualityControlTestsCreationWizardForm.xml"
, new string[] { "DORBEFEN_QCTestWiz" }, RequiredLicenceType.ProcessForceQualityControl, RequiredLicenceType.None)]
    public partial class QualityControlTestsCreationWizardForm : AbstractFormInitializer
    {
        internal static List<DocumentProperties> DocumnentPropertyList
        {
            get
            {
                // The list is built on first access from SupportedAutoCreateTestDocumentsTypes and
                // then reused for the rest of the process, so later changes to the supported types
                // are not picked up.
                if (documnentPropertyList == null)
                {
                    documnentPropertyList = new List<DocumentProperties>();

                    foreach (string docType in SupportedAutoCreateTestDocumentsTypes)
                    {
                        documnentPropertyList.Add(GetDocumentPropertiesByDocumentType(docType));
                    }
                }

                return documnentPropertyList;
            }
        }

        public QualityControlTestsCreationWizardForm(
            SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            form.Freeze(true);

            SAPbouiCOM.DataTable docTypeDataTable = form.DataSources.DataTables.Item("docTypeDataTable");

            // This must run before the grid is set up, because the grid columns looked up below by
            // name are the columns this query produces.
            GetDocumentTypesData(docTypeDataTable);

            SAPbouiCOM.Grid docTypeDataGrid = form.Items.Item("DocTypes").Specific as SAPbouiCOM.Grid;

            SetGridStateDocTypes(docTypeDataGrid);

            // The query fills Selected with an empty string, and this sets every row to "Y", so
            // all types start checked.
            SetColumnData(
                docTypeDataTable.Columns.Item("Selected"),
                "Y");

            SetGridColumnsTranslation(
                docTypeDataGrid);

            SAPbouiCOM.UserDataSources userDataSource = form.DataSources.UserDataSources;

            try
            {
                DateTime nowDate = DateTime.Now;
                // The date is formatted as yyyyMMdd with the time part dropped, which is the text
                // form the ValueEx assignments below expect.
                string nowDateString = nowDate.Date.ToString("yyyyMMdd");

                // Both ends of the range are set to the same day. Any failure is swallowed, which
                // leaves the date fields empty without stopping setup.
                userDataSource.Item("reqDate_f").ValueEx = nowDateString;
                userDataSource.Item("reqDate_t").ValueEx = nowDateString;
            }
            catch (Exception exc)
            {

            }

            SAPbouiCOM.PictureBox picBoxRight = form.Items.Item("PictBox2").Specific as SAPbouiCOM.PictureBox;
            picBoxRight.Picture = "WIZARD_RM_HEADER_STEP";

            SAPbouiCOM.PictureBox picBoxLeft = form.Items.Item("PictBox1").Specific as SAPbouiCOM.PictureBox;
            picBoxLeft.Picture = "WIZARD_RM_HEADER_STEP";

            SAPbouiCOM.Item lbl1 = form.Items.Item("bLbl1");
            SAPbouiCOM.Item lbl2 = form.Items.Item("bLbl2");
            SAPbouiCOM.Item lbl3 = form.Items.Item("sLbl1");
            SAPbouiCOM.Item lbl4 = form.Items.Item("sLbl2");

            lbl1.BackColor = 16777215;
            lbl2.BackColor = 16777215;
            lbl3.BackColor = 16777215;
            lbl4.BackColor = 16777215;

            // These wrappers are released only on the normal path, after their last use in this
            // method.
            Memory.ReleaseComObject(userDataSource);
            Memory.ReleaseComObject(picBoxLeft);
            Memory.ReleaseComObject(picBoxRight);
            Memory.ReleaseComObject(lbl1);
            Memory.ReleaseComObject(lbl2);
            Memory.ReleaseComObject(lbl3);
            Memory.ReleaseComObject(lbl4);

            // The form is unfrozen before the resize thread starts; that thread freezes the form
            // again only for the resize itself.
            form.Freeze(false);

            // The short pause lets loading finish before the resize. Exceptions in the thread are
            // swallowed because nothing there could report them.
            Thread thread = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);

                    // Each dimension is raised to at least its XML value: a form 300 high with an
                    // original height of 400 is resized to 400, and a larger size is kept as it
                    // is.
                    int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(width, height);

                    form.Freeze(false);
                }
                catch { }
            });

            thread.Start();
        }

        // Writes the same value into every cell of the column, rows 0 to Count-1, and does nothing
        // for an empty table.
        public static void SetColumnData(SAPbouiCOM.DataColumn selectColumn, string value)
        {
            SAPbouiCOM.DataCells cells = selectColumn.Cells;
            int rowsCount = cells.Count;

            for (int RowId = 0; RowId < rowsCount; RowId++)
            {
                SAPbouiCOM.DataCell cell = cells.Item(RowId);

                cell.Value = value;
            }
        }

        // A caption is replaced only for ids found in the map whose translation does not start
        // with "Translation"; every other caption is left as the layout set it.
        public static void SetGridColumnsTranslation(SAPbouiCOM.Grid grid)
        {
            foreach (GridColumn column in grid.Columns)
            {
                string id = column.UniqueID;

                if (TryGetValue(id))
                {
                    string caption = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[id]);

                    if (!caption.StartsWith("Translation"))
                    {
                        column.TitleObject.Caption = caption;
                    }
                }
            }
        }

        private static bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // DocumentType and DocumentTypeDescription map to one message key, so both columns get the
        // same caption.
        static QualityControlTestsCreationWizardForm()
        {
            columnNameToTranslationMessageMapping = new Dictionary<string, string>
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
                { "Transaction", "QualityControlTestsCreationWizardTransactionColumn" },
            };
        }
        // Despite the parameter name, this works on any grid column and toggles only header
        // sorting.
        public static void SetColumnSortable(SAPbouiCOM.GridColumn whsCodeColumn, bool sortable)
        {
            whsCodeColumn.TitleObject.Sortable = sortable;
        }

        public static void SetColumnVisible(SAPbouiCOM.GridColumn column, bool isVisible)
        {
            column.Visible = isVisible;
        }

        public static void SetColumnEditable(SAPbouiCOM.GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }

        public static void SetColumnType(GridColumn selectColumn, BoGridColumnType columnType)
        {
            selectColumn.Type = columnType;
        }

        // Each supported type becomes one single-row SELECT, and the rows are joined with UNION
        // ALL. With two types, the result is "SELECT … UNION ALL SELECT …". On HANA, " FROM DUMMY"
        // is added because a HANA SELECT needs a FROM clause. An empty property list gives an
        // empty string.
        private string GetDocumentTypesQuery()
        {
            List<string> unionParts = new List<string>();
            // Placeholder {2} fills the Transaction column with the transaction type description,
            // {3} fills TransactionType with its code, and {4} holds the database-specific FROM
            // suffix.
            string unionPartTemplate = @"SELECT N'' ""Selected"", N'{0}' ""DocumentType"", N'{1}' ""DocumentTypeDescription"", N'{2}' ""Transaction"", N'{3}' ""TransactionType""{4}";

            foreach (DocumentProperties properties in DocumnentPropertyList)
            {
                unionParts.Add(String.Format(unionPartTemplate, properties.DocumentType,
                                                                properties.DocumentTypeDescription,
                                                                properties.TransactionTypeDescription,
                                                                properties.TransactionType,
                                                                ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.Hana ? " FROM DUMMY" : ""));
            }

            return String.Join("\nUNION ALL\n", unionParts);
        }

        private void GetDocumentTypesData(SAPbouiCOM.DataTable dataTable)
        {
            string query = GetDocumentTypesQuery();
            dataTable.ExecuteQuery(query);
        }
        
        // Selected becomes an editable checkbox column. The two description columns are read-only
        // and sortable, and the DocumentType and TransactionType code columns are hidden but kept
        // in the data table.
        private void SetGridStateDocTypes(SAPbouiCOM.Grid grid)
        {
            GridColumn selectGridColumn = grid.Columns.Item("Selected");
            SetColumnType(selectGridColumn, SAPbouiCOM.BoGridColumnType.gct_CheckBox);
            selectGridColumn.Width = 80;

            GridColumn documentTypeDescriptionColumn = grid.Columns.Item("DocumentTypeDescription");
            SetColumnEditable(documentTypeDescriptionColumn, false);
            SetColumnSortable(documentTypeDescriptionColumn, true);
            documentTypeDescriptionColumn.Width = 150;

            GridColumn transactionColumn = grid.Columns.Item("Transaction");
            SetColumnEditable(transactionColumn, false);
            SetColumnSortable(transactionColumn, true);
            transactionColumn.Width = 500;

            SetColumnVisible(grid.Columns.Item("DocumentType"), false);
            SetColumnVisible(grid.Columns.Item("TransactionType"), false);
        }
    }
}
