/*
 * Prepares the first page of the quality control test creation wizard. InitializeForm fills the
 * docTypeDataTable data table from a query built from the supported auto-create document types. It
 * formats the DocTypes grid with a checkbox column, ticks every row and translates the column
 * captions. It then defaults both request dates to today, sets the header pictures and step label
 * colors, and starts a thread that enlarges the form to at least its XML size. The document type
 * list is built once and cached in a static list, and caption translation uses a static
 * column-to-message mapping set in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestsCreationWizardForm
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/QualityControlTestsCreationWizard/DORBEFEN_QualityControlTestsCreationWizardForm.xml", new string[]
    {
        "DORBEFEN_QCTestWiz"
    }, RequiredLicenceType.ProductionOrder)]
    public partial class QualityControlTestsCreationWizardForm : AbstractFormInitializer
    {
        // Built on first access from SupportedAutoCreateTestDocumentsTypes, with one
        // DocumentProperties entry per type in that order. Every later access returns the cached
        // list.
        internal static List<QCTestDocumentsGenerator.DocumentProperties> DocumnentPropertyList
        {
            get
            {
                if (documnentPropertyList == null)
                {
                    documnentPropertyList = new List<QCTestDocumentsGenerator.DocumentProperties>();
                    foreach (var documentType in QCTestDocumentsGenerator.SupportedAutoCreateTestDocumentsTypes)
                    {
                        documnentPropertyList.Add(
                            QCTestDocumentsGenerator.GetDocumentPropertiesByDocumentType(documentType));
                    }
                }

                return documnentPropertyList;
            }
        }

        public QualityControlTestsCreationWizardForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // The form stays frozen until the explicit Freeze(false) that follows the release of
            // the COM references.
            form.Freeze(true);

			DataTable docTypeDataTable = form.DataSources.DataTables.Item("docTypeDataTable");
            // The table is filled first. SetGridStateDocTypes looks up the columns Selected,
            // DocumentTypeDescription, Transaction, DocumentType and TransactionType, which are
            // the aliases the query produces.
            GetDocumentTypesData(docTypeDataTable);
            
            Grid docTypesGrid = form.Items.Item("DocTypes").Specific as Grid;
            SetGridStateDocTypes(docTypesGrid);

            DataColumn selectColumn = docTypeDataTable.Columns.Item("Selected");
            // Every row's Selected cell is set to "Y", so all document types start checked; the
            // query itself returns an empty string in that column.
            SetColumnData(selectColumn, "Y");
            
            SetGridColumnsTranslation(docTypesGrid);
            
            UserDataSources userDataSources = form.DataSources.UserDataSources;

            try
            {
	            // Both request dates default to today in yyyyMMdd form. A failure here is ignored,
	            // so the pictures, labels and resize are still set up.
	            string today = DateTime.Now.Date.ToString("yyyyMMdd");
	            userDataSources.Item("reqDate_f").ValueEx = today;
	            userDataSources.Item("reqDate_t").ValueEx = today;
            }
            catch (Exception)
            {
            }
			
			PictureBox picture1 = form.Items.Item("PictBox2").Specific as PictureBox;
			picture1.Picture = "WIZARD_RM_HEADER_STEP";
			PictureBox picture2 = form.Items.Item("PictBox1").Specific as PictureBox;
			picture2.Picture = "WIZARD_RM_HEADER_STEP";

			// The four step labels all get the same background color.
			var steps1LIighted = form.Items.Item("bLbl1");
			var steps2LIighted = form.Items.Item("bLbl2");
			var steps1Gray = form.Items.Item("sLbl1");
			var steps2Gray = form.Items.Item("sLbl2");
			steps1LIighted.BackColor = 16777215;
			steps2LIighted.BackColor = 16777215;
			steps1Gray.BackColor = 16777215;
			steps2Gray.BackColor = 16777215;
			
			// Releases the COM wrappers obtained above; the grid, the data table and the form are
			// not part of this call.
			CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources, picture2,
				picture1, steps1LIighted, steps2LIighted, steps1Gray, steps2Gray);

            form.Freeze(false);
            // After a 10 ms pause, a separate thread grows the form to at least its XML size in
            // each direction. For example, a form of 700 by 500 with an XML size of 900 by 450
            // becomes 900 wide and 500 high. Any exception on that thread is swallowed, since an
            // unhandled one would end the process.
            Thread initThread = new Thread(() =>
            {
                try
                {
                    Thread.Sleep(10);
                    form.Freeze(true);
                    int formHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                    int formWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                    form.Resize(formWidth, formHeight);
                    form.Freeze(false);
                }
                catch
                {
                    ;
                }
            });
            initThread.Start();
		}

        // Writes the same value into every cell of the column, reading the count once before the
        // loop; with no rows the loop does nothing.
        public static void SetColumnData(DataColumn selectColumn, string value)
        {
            var selectColumnCells = selectColumn.Cells;
            for (int i = 0, n = selectColumnCells.Count; i < n; i++)
            {
                var cell = selectColumnCells.Item(i);
                var v = value;
                object v2 = (v);
                cell.Value = v2;
            }
        }

        // Columns without a mapping entry are skipped. A translation that begins with
        // "Translation" counts as missing, and the caption is left as it is.
        public static void SetGridColumnsTranslation(Grid grid)
        {
            foreach (GridColumn column in grid.Columns)
            {
                var id = column.UniqueID;
                if (TryGetValue(id))
                {
                    string columnName = Translation.GetTranslatedColumnName(
                        columnNameToTranslationMessageMapping[id]);

                    if (!columnName.StartsWith("Translation"))
                    {
                        column.TitleObject.Caption = columnName;
                    }
                }
            }
        }

        private static bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }
        
        // Selected becomes a checkbox column 80 wide. The description and transaction columns are
        // read-only and sortable, at widths 150 and 500. The DocumentType and TransactionType code
        // columns stay in the data but are hidden.
        private void SetGridStateDocTypes(Grid grid)
        {
            GridColumn selectColumn = grid.Columns.Item("Selected");
            SetColumnType(selectColumn, BoGridColumnType.gct_CheckBox);
            selectColumn.Width = 80;

            GridColumn documentTypeColumn = grid.Columns.Item("DocumentTypeDescription");
            SetColumnEditable(documentTypeColumn, false);
            SetColumnSortable(documentTypeColumn, true);
            documentTypeColumn.Width = 150;

            GridColumn transactionDescriptionColumn = grid.Columns.Item("Transaction");
            SetColumnEditable(transactionDescriptionColumn, false);
            SetColumnSortable(transactionDescriptionColumn, true);
            transactionDescriptionColumn.Width = 500;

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

        // Builds one constant SELECT per document type, joined by UNION ALL, so no table is read;
        // two types give two SELECT rows with a UNION ALL line between them. On HANA each SELECT
        // needs FROM DUMMY, which the other database type here does without.
        private string GetDocumentTypesQuery()
        {
            var selectStatements = new List<string>();
            foreach (QCTestDocumentsGenerator.DocumentProperties documentProperties in DocumnentPropertyList)
            {
                selectStatements.Add(
                    $"SELECT N'' \"Selected\", N'{documentProperties.DocumentType}' \"DocumentType\", N'{documentProperties.DocumentTypeDescription}' \"DocumentTypeDescription\", N'{documentProperties.TransactionTypeDescription}' \"Transaction\", N'{documentProperties.TransactionType}' \"TransactionType\"{(CylaLia.Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.HANA ? " FROM DUMMY" : "")}");
            }

            return string.Join("\nUNION ALL\n", selectStatements);
        }

        private void GetDocumentTypesData(DataTable dataTable)
        {
            string query = GetDocumentTypesQuery();
            dataTable.ExecuteQuery(query);
        }

        // Maps grid column IDs to translation keys. DocumentType and DocumentTypeDescription share
        // a key, so both get the same caption. The DocTypes query produces only five of these IDs;
        // the other entries match no column in that grid.
        static QualityControlTestsCreationWizardForm()
        {
            columnNameToTranslationMessageMapping = new Dictionary<string, string>
            {
                {"Selected", "QualityControlTestsCreationWizardSelectedColumn"},
                {"ObjectType", "QualityControlTestsCreationWizardObjectTypeColumn"},
                {"TransactionType", "QualityControlTestsCreationWizardTransactionTypeColumn"},
                {"DocumentType", "QualityControlTestsCreationWizardDocumentTypeColumn"},
                {"DocumentTypeDescription", "QualityControlTestsCreationWizardDocumentTypeColumn"},
                {"BusinessPartner", "QualityControlTestsCreationWizardBusinessPartnerColumn"},
                {"DocEntry", "QualityControlTestsCreationWizardDocumentNumberColumn"},
                {"DocumentDate", "QualityControlTestsCreationWizardDocumentDateColumn"},
                {"LineNo", "QualityControlTestsCreationWizardLineNoColumn"},
                {"ItemCode", "QualityControlTestsCreationWizardItemCodeColumn"},
                {"ItemName", "QualityControlTestsCreationWizardItemNameColumn"},
                {"Revision", "QualityControlTestsCreationWizardRevisionColumn"},
                {"NumberOfObjects", "QualityControlTestsCreationWizardNumberOfObjectsColumn"},
                {"QCTestForEachObject", "QualityControlTestsCreationWizardQCTestForEachObjectColumn"},
                {"TestProtocolNo", "QualityControlTestsCreationWizardTestProtocolNoColumn"},
                {"Description", "QualityControlTestsCreationWizardDescriptionColumn"},
                {"TransactionCode", "QualityControlTestsCreationWizardTransactionCodeColumn"},
                {"Transaction", "QualityControlTestsCreationWizardTransactionColumn"}
            };
        }
    }
}
