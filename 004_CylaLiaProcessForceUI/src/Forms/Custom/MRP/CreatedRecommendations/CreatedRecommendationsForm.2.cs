/*
 * Fills a results matrix with the documents created from MRP recommendations, looking up each
 * document's number, series name and business partner in the database. `LoadData` is the entry
 * point: it clears the form's data table and then builds one row per document. For each row,
 * `LoadDocumentData` runs a query whose table and series object code come from the two type-code
 * lookup methods at the end of the file. Every COM object taken from SAP is released in `finally`
 * blocks, so it is released on both normal and failing paths.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Attributes;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.CreatedRecommendations
{
    /// <summary>
    /// Binds the form type id to its XML layout. It also lists a related id and the licence types
    /// the form is tied to; how those are enforced is handled by the attribute's own code.
    /// </summary>
    [LoadForm("DORBEFEN_CrOrders", "UI/Forms/Custom/MRP/CreatedRecommendations/CreatedRecommendationsForm.xml", new string[] { "DORBEFEN_CrRecomms" }, RequiredLicenceType.FrameworkProduction, RequiredLicenceType.FrameworkInventory)]
    internal class CreatedRecommendationsForm : AbstractFormInitializer
    {
        // The UIDs of the matrix and its columns as declared in the XML layout. The matrix shows
        // only a subset of the data table's columns.
        internal class Controls
        {
            internal class Data
            {
                public const string ID = "DataMtx";

                internal class Columns
                {
                    public const string No = "RowNo";
                    public const string DocId = "DocId";
                    public const string DocNo = "DocNo";
                    public const string SeriesName = "SeriesName";
                    public const string CardCode = "CardCode";
                };
            };
        };

        // IDs of the form's data table and its columns. `LoadData` writes to these columns, and
        // the matrix columns bound to them display the values.
        internal class DataSources
        {
            internal class DataTables
            {
                internal class Data
                {
                    public const string ID = "Data";

                    internal class Columns
                    {
                        public const string No = "RowNo";
                        public const string DocId = "DocId";
                        public const string DocNo = "DocNo";
                        public const string SeriesId = "SeriesId";
                        public const string SeriesName = "SeriesName";
                        public const string CardCode = "CardCode";
                        public const string DocType = "DocType";
                    };
                };
            };
        };

        public CreatedRecommendationsForm(Application application) : base(application)
        {
        }

        // Freezes the form and then always unfreezes and shows it. Errors are reported through
        // `ExceptionHandler` instead of propagating.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // Runs in `finally`, so the form becomes visible even when freezing throws.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Expects the form to already contain the `Data` table and the `DataMtx` matrix. If a
        // document has an unknown type, the exception propagates: rows added up to that point stay
        // in the table, but the matrix is not reloaded.
        public static void LoadData(Form form, List<OrderRecommendationValidator.CreatedDocument> documents)
        {
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable data = dataTables.Item(DataSources.DataTables.Data.ID);
            DataRows dataRows = data.Rows;
            SAPbouiCOM.Items items = form.Items;
            Item item = items.Item(Controls.Data.ID);
            Matrix matrix = item.Specific as Matrix;

            try
            {
                // Clearing first means a repeated call replaces the rows instead of appending to
                // them.
                dataRows.Clear();
                int i = 0;
                for (int j = documents.Count, k = 0; k < j; k++)
                {
                    dataRows.Add(1);
                    // Replaces the list entry in place, so the caller's list ends up holding the
                    // looked-up documents. Any property not copied by `LoadDocumentData` is lost.
                    documents[k] = LoadDocumentData(documents[k]);
                    // Row numbers are 1-based. For example, three documents give rows 0 to 2 with
                    // `RowNo` values 1, 2 and 3.
                    data.SetValue(DataSources.DataTables.Data.Columns.No, i, i + 1);
                    data.SetValue(DataSources.DataTables.Data.Columns.DocId, i, documents[k].DocumentId);
                    data.SetValue(DataSources.DataTables.Data.Columns.DocNo, i, documents[k].DocumentNo);
                    // `SeriesId` holds the series name text read by the query, which is why it
                    // goes into the `SeriesName` column.
                    data.SetValue(DataSources.DataTables.Data.Columns.SeriesName, i, documents[k].SeriesId);
                    data.SetValue(DataSources.DataTables.Data.Columns.CardCode, i, documents[k].BusinessPartnerCode);
                    // The type code is stored in the data table even though the matrix declares no
                    // column for it.
                    data.SetValue(DataSources.DataTables.Data.Columns.DocType, i, documents[k].DocumentType);
                    i++;
                }
                // The matrix is refreshed once, after all rows are written.
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Releases the COM objects in roughly the reverse order of acquisition.
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(data);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }

        // Returns a new document instead of changing the one passed in. Only the id and type are
        // copied, and the remaining values are filled from the first returned record.
        private static OrderRecommendationValidator.CreatedDocument LoadDocumentData(OrderRecommendationValidator.CreatedDocument document)
        {
            // Placeholder `{0}` is the document table, `{1}` is the `DocEntry` value and `{2}` is
            // the object code matched against `NNM1`. The forecast variant drops `CardCode`.
            const string docQueryTemplate = "SELECT \"T0\".\"DocNum\" AS \"DocNo\", \"T1\".\"SeriesName\" AS \"SeriesName\", \"T0\".\"CardCode\" AS \"BpCode\" FROM \"{0}\" AS \"T0\" INNER JOIN \"NNM1\" AS \"T1\" ON \"T0\".\"Series\" = \"T1\".\"Series\" WHERE \"T0\".\"DocEntry\" = {1} AND \"T1\".\"ObjectCode\" = n'{2}'";
            const string docForecastQueryTemplate = "SELECT \"T0\".\"DocNum\" AS \"DocNo\", \"T1\".\"SeriesName\" AS \"SeriesName\" FROM \"{0}\" AS \"T0\" INNER JOIN \"NNM1\" AS \"T1\" ON \"T0\".\"Series\" = \"T1\".\"Series\" WHERE \"T0\".\"DocEntry\" = {1} AND \"T1\".\"ObjectCode\" = n'{2}'";

            // These variants differ from the two above only in the uppercase `N` string prefix,
            // and are chosen when the database is HANA.
            const string notSqlSDocQueryTemplate = "SELECT \"T0\".\"DocNum\" AS \"DocNo\", \"T1\".\"SeriesName\" AS \"SeriesName\", \"T0\".\"CardCode\" AS \"BpCode\" FROM \"{0}\" AS \"T0\" INNER JOIN \"NNM1\" AS \"T1\" ON \"T0\".\"Series\" = \"T1\".\"Series\" WHERE \"T0\".\"DocEntry\" = {1} AND \"T1\".\"ObjectCode\" = N'{2}'";
            const string notSqlSDocForecastQueryTemplate = "SELECT \"T0\".\"DocNum\" AS \"DocNo\", \"T1\".\"SeriesName\" AS \"SeriesName\" FROM \"{0}\" AS \"T0\" INNER JOIN \"NNM1\" AS \"T1\" ON \"T0\".\"Series\" = \"T1\".\"Series\" WHERE \"T0\".\"DocEntry\" = {1} AND \"T1\".\"ObjectCode\" = N'{2}'";


            // The recordset is created before the `try`, so the outer `finally` can release it on
            // every path.
            var recordset = ConnectionHolder.GetCompany("").GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            var createdDocument = new OrderRecommendationValidator.CreatedDocument();
            createdDocument.DocumentId = document.DocumentId;
            createdDocument.DocumentType = document.DocumentType;
            try
            {
                // Type `"W"` uses the query without `CardCode`. Both branches throw before
                // querying if the type code is unknown.
                if (createdDocument.DocumentType == "W")
                {
                    recordset.DoQuery(string.Format((ConnectionHolder.DbType == DatabaseType.DST_HANA ? notSqlSDocForecastQueryTemplate : docForecastQueryTemplate), GetDatabaseTable(createdDocument.DocumentType), createdDocument.DocumentId, GetSapObjectType(createdDocument.DocumentType)));
                }
                else
                {
                    recordset.DoQuery(string.Format((ConnectionHolder.DbType == DatabaseType.DST_HANA ? notSqlSDocQueryTemplate : docQueryTemplate), GetDatabaseTable(createdDocument.DocumentType), createdDocument.DocumentId, GetSapObjectType(createdDocument.DocumentType)));
                }

                // When no record matches, the result carries only the id and type, and the number,
                // series and partner code keep their defaults.
                if (recordset.RecordCount == 0)
                {
                    return createdDocument;
                }

                // Only the number and series name are read here. `BusinessPartnerCode` is left
                // unset for this type.
                if (createdDocument.DocumentType == "W")
                {
                    var currentFields = recordset.Fields;
                    var docNoField = currentFields.Item("DocNo");
                    var seriesField = currentFields.Item("SeriesName");
                    try
                    {
                        createdDocument.DocumentNo = docNoField.Value.ToString();
                        createdDocument.SeriesId = seriesField.Value.ToString();
                        return createdDocument;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(seriesField);
                        Memory.ReleaseComObject(docNoField);
                        Memory.ReleaseComObject(currentFields);
                    }
                }

                // The `DoQuery` calls above use no `ORDER BY` clause, and only the current record
                // of the result is read.
                var fields = recordset.Fields;
                var docNumberField = fields.Item("DocNo");
                var seriesNameField = fields.Item("SeriesName");
                var bpCodeField = fields.Item("BpCode");
                try
                {
                    createdDocument.DocumentNo = docNumberField.Value.ToString();
                    createdDocument.SeriesId = seriesNameField.Value.ToString();
                    createdDocument.BusinessPartnerCode = bpCodeField.Value.ToString();
                    return createdDocument;
                }
                finally
                {
                    Memory.ReleaseComObject(bpCodeField);
                    Memory.ReleaseComObject(seriesNameField);
                    Memory.ReleaseComObject(docNumberField);
                    Memory.ReleaseComObject(fields);
                }
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }

        // Maps the one-letter type code to the table queried as `{0}`. Any other value, including
        // `null`, throws.
        private static string GetDatabaseTable(string docType)
        {
            if (docType == "P")
            {
                return "OPOR";
            }
            else if (docType == "W")
            {
                return "@DORBEFEN_OMOR";
            }
            else if (docType == "R")
            {
                return "OPRQ";
            }
            else if (docType == "Q")
            {
                return "OPQT";
            }
            else if (docType == "T")
            {
                return "OWTQ";
            }

            throw new Exception("Unknown MRP recommendation type.");
        }

        // Returns the value compared with `NNM1.ObjectCode`, covering the same five codes as
        // `GetDatabaseTable`. Both methods must be extended together, or a new type will throw in
        // one of them.
        private static string GetSapObjectType(string docType)
        {
            if (docType == "P")
            {
                return "22";
            }
            else if (docType == "W")
            {
                return "DORBEFEN_ManufacOrd";
            }
            else if (docType == "R")
            {
                return "1470000113";
            }
            else if (docType == "Q")
            {
                return "540000006";
            }
            else if (docType == "T")
            {
                return "1250000001";
            }

            throw new Exception("Unknown MRP recommendation type.");
        }
    }
}
