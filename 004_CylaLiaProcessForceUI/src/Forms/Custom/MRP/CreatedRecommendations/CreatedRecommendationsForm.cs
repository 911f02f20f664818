/*
 * Shows the documents created from MRP recommendations in a matrix. LoadData clears the form's
 * "Data" table and then handles the documents one by one. For each, LoadDocumentData looks up the
 * document number, series name and business partner code in the table chosen by GetDatabaseTable.
 * The results go into table rows, and the matrix is loaded once at the end.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.MRP;
using CylaLia.ProcessForce.Tools.Validators;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.CreatedRecommendations
{
    [LoadForm("DORBEFEN_CrOrders", "UI/Forms/Custom/MRP/CreatedRecommendations/CreatedRecommendationsForm.xml", "DORBEFEN_CrRecomms", RequiredLicenceType.EnterpriseOnly)]
    class CreatedRecommendationsForm : AbstractFormInitializer
    {
        public CreatedRecommendationsForm(Application application) : base(application)
        {

        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even if Freeze throws, so the form is always shown and left unfrozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public static void LoadData(Form form, List<OrderRecommendationValidator.CreatedDocument> documents)
        {
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Data");
            var rows = dataTable.Rows;

            var items = form.Items;
            var mtxItem = items.Item("DataMtx");
            var matrix = mtxItem.Specific as Matrix;

            try
            {
                // Rows start empty, and iRow rises in step with i; RowNo is 1-based, so the third
                // document sits at row index 2 with RowNo 3.
                rows.Clear();
                int iRow = 0;

                for (int i = 0, count = documents.Count; i < count; i++)
                {
                    rows.Add();
                    // Overwrites the caller's list entry with the re-queried object, so the caller
                    // sees the looked-up values after the call.
                    documents[i] = LoadDocumentData(documents[i]);

                    dataTable.SetValue("RowNo", iRow, iRow + 1);
                    dataTable.SetValue("DocId", iRow, documents[i].DocumentId);
                    dataTable.SetValue("DocNo", iRow, documents[i].DocumentNo);
                    dataTable.SetValue("SeriesName", iRow, documents[i].SeriesId);
                    dataTable.SetValue("CardCode", iRow, documents[i].BusinessPartnerCode);
                    dataTable.SetValue("DocType", iRow, documents[i].DocumentType);

                    iRow++;
                }

                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Releases every COM wrapper obtained above, even if loading threw.
                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                Core.DI.Tools.Memory.ReleaseComObject(mtxItem);
                Core.DI.Tools.Memory.ReleaseComObject(items);
                Core.DI.Tools.Memory.ReleaseComObject(rows);
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(dataSources);
            }
        }

        private static OrderRecommendationValidator.CreatedDocument LoadDocumentData(OrderRecommendationValidator.CreatedDocument document)
        {
            // Only the Id and Type are copied; DocumentNo, SeriesId and BusinessPartnerCode stay
            // unset unless the query finds a row.
            var updatedDocument = new OrderRecommendationValidator.CreatedDocument();
            updatedDocument.DocumentId = document.DocumentId;
            updatedDocument.DocumentType = document.DocumentType;

            try
            {
                // A non-numeric DocumentId leaves intDocEntry at 0, and the query then looks up
                // DocEntry 0.
                int.TryParse(updatedDocument.DocumentId, out int intDocEntry);
                var isProductionOrder = updatedDocument.DocumentType == "W";
                // Throws for an unknown type; the catch below then returns the document with only
                // Id and Type.
                var dbTable = GetDatabaseTable(updatedDocument.DocumentType);
                var queryManager = new QueryManager();
                // The table name comes only from the fixed values in GetDatabaseTable, while
                // DocEntry goes in as a parameter. The join with NNM1 on Series yields the series
                // name, and production orders get an empty BpCode because no CardCode is selected
                // for them.
                queryManager.CommandText = $@"SELECT ""T0"".""DocNum"" AS ""DocNo"", ""T1"".""SeriesName"" AS ""SeriesName"", {(isProductionOrder ? "''" : @"""T0"".""CardCode""")} AS ""BpCode"" FROM ""{dbTable}"" AS ""T0"" INNER JOIN ""NNM1"" AS ""T1"" ON ""T0"".""Series"" = ""T1"".""Series"" WHERE ""T0"".""DocEntry"" = @DocEntry";
                queryManager.AddParameter("DocEntry", intDocEntry);

                using (var recordSet = queryManager.Execute())
                {
                    if (recordSet.RecordCount > 0)
                    {
                        updatedDocument.DocumentNo = recordSet.Fields.Item("DocNo").Value.ToString();
                        updatedDocument.SeriesId = recordSet.Fields.Item("SeriesName").Value;
                        updatedDocument.BusinessPartnerCode = recordSet.Fields.Item("BpCode").Value;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is registered and swallowed, so LoadData goes on with the next
                // document.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            return updatedDocument;
        }

        /// <summary>
        /// Maps the one-letter recommendation type to its document table: P, W, R, Q and T. Any
        /// other value throws.
        /// </summary>
        private static string GetDatabaseTable(string docType)
        {
            switch (docType)
            {
                case "P":
                    return "OPOR";
                case "W":
                    return "@DORBEFEN_OMOR";
                case "R":
                    return "OPRQ";
                case "Q":
                    return "OPQT";
                case "T":
                    return "OWTQ";
                default:
                    throw new Exception("Unknown MRP recommendation type.");
            }
        }

        internal class Controls
        {
            internal class Data
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Data
                {
                    internal class Columns
                    {
                    }
                }
            }
        }
    }
}
