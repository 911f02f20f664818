/*
 * Builds a traceability list for one item and batch: it loads matching documents, attaches
 * complaints and manufacturing orders to them, loads quality control tests, and then writes
 * everything into a form's data table. RetrieveData fills the private lists and SetData reads
 * them, so RetrieveData must run first. Within RetrieveData, RetrieveSapDocuments must come before
 * the complaint and manufacturing order steps, because those steps only loop over the documents it
 * has loaded. Each database read goes through an ItemDetailsBaseQuerties call that returns a
 * recordset, and the results are copied into the nested data classes.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using System;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.Details {
  /// <summary>
  /// The PostSharp Log aspect wraps the members of this class with logging.
  /// </summary>
  [Log]
  
  internal class BatchDataRetriever {
    /// <summary>
    /// Holds one document row that involves the batch, together with the complaints and
    /// manufacturing order later attached to it.
    /// </summary>
    private class DocumentData {
      public string ItemCode {
        get;
        set;
      }

      public string ItemName {
        get;
        set;
      }

      public int DocumentId {
        get;
        set;
      }

      public int DocumentRowNo {
        get;
        set;
      }

      public int DocumentType {
        get;
        set;
      }

      public int DocumentNo {
        get;
        set;
      }

      public DateTime DocumentDate {
        get;
        set;
      }

      public string BusinessPartnerCode {
        get;
        set;
      }

      public string BusinessPartnerName {
        get;
        set;
      }

      public double DocumentQuantity {
        get;
        set;
      }

      public double BatchQuantity {
        get;
        set;
      }

      public double BatchAllocatedQuantity {
        get;
        set;
      }

      public List<ComplaintData> Complaints {
        get;
        set;
      }

      public int ManufacturingOrderId {
        get;
        set;
      }

      public int ManufacturingOrderNo {
        get;
        set;
      }

      public string WarehouseCode {
        get;
        set;
      }

      /// <summary>
      /// Complaints starts as an empty list, so SetRowData can check Count without a null test.
      /// </summary>
      public DocumentData() {
        Complaints = new List<ComplaintData>();
      }
    }

    /// <summary>
    /// Holds a complaint reference; TransactionType is a short code that
    /// ConvertDocumentType(string) maps back to a numeric type.
    /// </summary>
    private class ComplaintData {
      public int DocumentId {
        get;
        set;
      }

      public int DocumentNo {
        get;
        set;
      }

      public string TransactionType {
        get;
        set;
      }
    }

    /// <summary>
    /// Holds one quality control test row, with at most one complaint, which is taken from the same
    /// query row.
    /// </summary>
    private class QualityControlTestData {
      public int DocumentId {
        get;
        set;
      }

      public string TransactionType {
        get;
        set;
      }

      public DateTime DocumentDate {
        get;
        set;
      }

      public int DocNo {
        get;
        set;
      }

      public string WarehouseCode {
        get;
        set;
      }

      public string BusinessPartnerCode {
        get;
        set;
      }

      public string BusinessPartnerName {
        get;
        set;
      }

      public List<ComplaintData> Complaints {
        get;
        set;
      }

      /// <summary>
      /// Complaints starts empty, so a test without a complaint still has a list whose Count is
      /// zero.
      /// </summary>
      public QualityControlTestData() {
        Complaints = new List<ComplaintData>();
      }
    }

    /// <summary>
    /// ItemCode, Batch and SystemNo are set once by the constructor and used as filters by every
    /// query helper.
    /// </summary>
    private string ItemCode;

    private string Batch;

    private string SystemNo;

    /// <summary>
    /// These are exactly the six types that ConvertDocumentType(int) maps to a code, so a document
    /// that passes this filter never sends an empty transaction code to the complaint query.
    /// </summary>
    private List<int> AllowedDocumentTypes = new List<int>(new int[] {
        59,
        22,
        18,
        15,
        17,
        13
    });

    /// <summary>
    /// Documents and QualityControlTests are only appended to and never cleared, so a second
    /// RetrieveData call adds the same rows again.
    /// </summary>
    private List<DocumentData> Documents = new List<DocumentData>();

    private List<QualityControlTestData> QualityControlTests = new List<QualityControlTestData>();

    public BatchDataRetriever(string itemCode, string batch, string systemNo) {
      this.ItemCode = itemCode;
      this.Batch = batch;
      this.SystemNo = systemNo;
    }

    /// <summary>
    /// The order matters: complaints and manufacturing orders attach to the entries already in
    /// Documents, while the quality control tests are loaded on their own.
    /// </summary>
    public void RetrieveData() {
      this.RetrieveSapDocuments();
      this.RetrieveComplaints();
      this.RetrieveManufacturingOrders();
      this.RetrieveQualityControlTests();
    }

    /// <summary>
    /// Does nothing unless the form's TypeEx matches; otherwise it appends rows to the "Docs" data
    /// table, all documents first and then all tests.
    /// </summary>
    public void SetData(SAPbouiCOM.Form form) {
      if (form.TypeEx != "DORBEFEN_BTDt") {
        return;
      }

      var dataTable = form.DataSources.DataTables.Item("Docs");
      foreach (var document in this.Documents) {
        // Each row is added before it is filled, and Count - 1 points at the row just added, so
        // any rows already in the table are kept.
        dataTable.Rows.Add(1);
        this.SetRowData(dataTable, dataTable.Rows.Count - 1, document);
      }

      foreach (var qcTest in this.QualityControlTests) {
        dataTable.Rows.Add(1);
        this.SetRowData(dataTable, dataTable.Rows.Count - 1, qcTest);
      }
    }

    /// <summary>
    /// Writes one document into a row; the range check means an index outside the table writes
    /// nothing.
    /// </summary>
    private void SetRowData(SAPbouiCOM.DataTable dataTable, int rowNo, DocumentData data) {
      if (rowNo < 0 || rowNo >= dataTable.Rows.Count) {
        return;
      }

      // RowNo is the one-based position in the whole table, so if the table starts empty the first
      // document shows as 1.
      dataTable.SetValue("RowNo", rowNo, rowNo + 1);
      dataTable.SetValue("DocType", rowNo, data.DocumentType.ToString());
      dataTable.SetValue("DocDate", rowNo, data.DocumentDate.ToString("yyyyMMdd"));
      dataTable.SetValue("DocEntry", rowNo, data.DocumentId.ToString());
      dataTable.SetValue("DocNum", rowNo, data.DocumentNo.ToString());
      dataTable.SetValue("DocRow", rowNo, data.DocumentRowNo);
      dataTable.SetValue("WhsCode", rowNo, data.WarehouseCode);
      // Business partner columns are left unset for types 59, 60 and 67.
      if (data.DocumentType != 59 && data.DocumentType != 60 && data.DocumentType != 67) {
        dataTable.SetValue("BPCode", rowNo, data.BusinessPartnerCode);
        dataTable.SetValue("BPName", rowNo, data.BusinessPartnerName);
      }

      // Both the id and the number must be positive; the defaults of zero mean no manufacturing
      // order was found.
      if (data.ManufacturingOrderId > 0 && data.ManufacturingOrderNo > 0) {
        dataTable.SetValue("MrDocEntry", rowNo, data.ManufacturingOrderId.ToString());
        dataTable.SetValue("MrDocNum", rowNo, data.ManufacturingOrderNo.ToString());
      }

      // Only the first attached complaint is shown, even when several matched.
      if (data.Complaints.Count > 0) {
        dataTable.SetValue("CpDocEntry", rowNo, data.Complaints[0].DocumentId.ToString());
        dataTable.SetValue("CpDocNum", rowNo, data.Complaints[0].DocumentNo.ToString());
      }

      dataTable.SetValue("Qty", rowNo, data.BatchQuantity);
      dataTable.SetValue("Allocated", rowNo, data.BatchAllocatedQuantity);
      // The numeric type is passed as text because GetDirection compares string codes.
      dataTable.SetValue("Direction", rowNo, this.GetDirection(data.DocumentType.ToString(), data.BatchQuantity));
    }

    /// <summary>
    /// Writes one quality control test into a row; the test has no quantity columns, and its type
    /// and direction are fixed.
    /// </summary>
    private void SetRowData(SAPbouiCOM.DataTable dataTable, int rowNo, QualityControlTestData data) {
      if (rowNo < 0 || rowNo >= dataTable.Rows.Count) {
        return;
      }

      dataTable.SetValue("RowNo", rowNo, rowNo + 1);
      dataTable.SetValue("DocType", rowNo, "QC");
      dataTable.SetValue("DocDate", rowNo, data.DocumentDate.ToString("yyyyMMdd"));
      dataTable.SetValue("DocEntry", rowNo, data.DocumentId.ToString());
      dataTable.SetValue("DocNum", rowNo, data.DocNo.ToString());
      dataTable.SetValue("WhsCode", rowNo, data.WarehouseCode);
      dataTable.SetValue("BPCode", rowNo, data.BusinessPartnerCode);
      dataTable.SetValue("BPName", rowNo, data.BusinessPartnerName);
	  if (data.Complaints.Count > 0) {
        dataTable.SetValue("CpDocEntry", rowNo, data.Complaints[0].DocumentId.ToString());
        dataTable.SetValue("CpDocNum", rowNo, data.Complaints[0].DocumentNo.ToString());
      }

      dataTable.SetValue("Direction", rowNo, "NA");
    }

    /// <summary>
    /// Reads every row of the document query into Documents; if the query returns no rows, the list
    /// stays empty.
    /// </summary>
    private void RetrieveSapDocuments() {
      try {
        using (var recordSet = this.GetDocumentData()) {
          int count = recordSet.RecordCount;
          if (count == 0) {
            return;
          }

          for (int i = 0; i < count; i++) {
            var data = new DocumentData {
              ItemCode = recordSet.Fields.Item("ItemCode").Value,
              ItemName = recordSet.Fields.Item("ItemName").Value,
              DocumentId = recordSet.Fields.Item("DocEntry").Value,
              DocumentRowNo = recordSet.Fields.Item("DocRowNo").Value,
              DocumentType = recordSet.Fields.Item("DocType").Value,
              DocumentNo = recordSet.Fields.Item("DocNum").Value,
              DocumentDate = recordSet.Fields.Item("DocDate").Value,
              BusinessPartnerCode = recordSet.Fields.Item("BpCode").Value,
              BusinessPartnerName = recordSet.Fields.Item("BpName").Value,
              DocumentQuantity = recordSet.Fields.Item("DocQty").Value,
              BatchQuantity = recordSet.Fields.Item("BatchQty").Value,
              BatchAllocatedQuantity = recordSet.Fields.Item("AllocBatchQty").Value,
              WarehouseCode = recordSet.Fields.Item("WhsCode").Value
            };
            this.Documents.Add(data);
            // MoveNext is needed so the next pass reads the next record instead of the same one
            // again.
            recordSet.MoveNext();
          }
        }
      }
      catch (Exception ex) {
        // The exception is rethrown with the same message, and the original is kept as the inner
        // exception.
        throw new Exception(ex.Message, ex);
      }
    }

    /// <summary>
    /// For each document of an allowed type, queries complaints by document id and its short type
    /// code, and adds every complaint whose own code is recognised.
    /// </summary>
    private void RetrieveComplaints() {
      try {
        foreach (var document in this.Documents) {
          if (!this.AllowedDocumentTypes.Contains(document.DocumentType)) {
            continue;
          }

          // Example: a document of type 18 is queried with "PI".
          using (var recordSet = this.GetComplaintData(document.DocumentId, this.ConvertDocumentType(document.DocumentType))) {
            int count = recordSet.RecordCount;
            if (count == 0) {
              continue;
            }

            for (int i = 0; i < count; i++) {
              var data = new ComplaintData {
                DocumentId = recordSet.Fields.Item("DocEntry").Value,
                DocumentNo = recordSet.Fields.Item("DocNo").Value,
                TransactionType = recordSet.Fields.Item("TransType").Value
              };
              // A complaint whose TransType is "SD" maps to 15 and is kept; any unlisted code maps
              // to -1 and is dropped.
              if (this.ConvertDocumentType(data.TransactionType) != -1) {
                document.Complaints.Add(data);
              }

              recordSet.MoveNext();
            }
          }
        }
      }
      catch (Exception ex) {
        throw new Exception(ex.Message, ex);
      }
    }

    /// <summary>
    /// Only documents of type 59 or 60 are looked up; the others keep ManufacturingOrderId and
    /// ManufacturingOrderNo at zero.
    /// </summary>
    private void RetrieveManufacturingOrders() {
      try {
        foreach (var document in this.Documents) {
          if (document.DocumentType != 59 && document.DocumentType != 60) {
            continue;
          }

          // The lookup uses the document number, not the document id.
          using (var recordSet = this.GetManufacturingOrderData(document.DocumentType, document.DocumentNo)) {
            if (recordSet.RecordCount == 0) {
              continue;
            }

            // Only the first record is read, because there is no MoveNext here.
            document.ManufacturingOrderId = recordSet.Fields.Item("DocId").Value;
            document.ManufacturingOrderNo = recordSet.Fields.Item("DocNo").Value;
          }
        }
      }
      catch (Exception ex) {
        throw new Exception(ex.Message, ex);
      }
    }

    /// <summary>
    /// Reads every quality control test row for the item and batch into QualityControlTests.
    /// </summary>
    private void RetrieveQualityControlTests() {
      try {
        using (var recordSet = this.GetQualityControlTestData()) {
          int count = recordSet.RecordCount;
          if (count == 0) {
            return;
          }

          for (int i = 0; i < count; i++) {
            var data = new QualityControlTestData {
              DocumentId = recordSet.Fields.Item("DocEntry").Value,
              DocumentDate = recordSet.Fields.Item("CreateDate").Value,
              DocNo = recordSet.Fields.Item("DocNum").Value,
              WarehouseCode = recordSet.Fields.Item("WhsCode").Value,
              BusinessPartnerCode = recordSet.Fields.Item("BpCode").Value,
              BusinessPartnerName = recordSet.Fields.Item("BpName").Value,
              TransactionType = recordSet.Fields.Item("TransType").Value
              
            };
            // A positive ComplaintId attaches one complaint; zero or a negative value leaves the
            // list empty.
            int complaintId = recordSet.Fields.Item("ComplaintId").Value;
            if (complaintId > 0) {
			  var complaint = new ComplaintData {DocumentId = complaintId};
              complaint.DocumentNo  = recordSet.Fields.Item("ComplaintNo").Value;
              data.Complaints.Add(complaint);
            }
            this.QualityControlTests.Add(data);
            recordSet.MoveNext();
          }
        }
      }
      catch (Exception ex) {
        throw new Exception(ex.Message, ex);
      }
    }

    /// <summary>
    /// Maps a numeric document type to its short code; any other type gives an empty string.
    /// </summary>
    private string ConvertDocumentType(int docType) {
      switch (docType) {
        case 59:
          return "PG";
        case 22:
          return "PP";
        case 18:
          return "PI";
        case 17:
          return "SS";
        case 15:
          return "SD";
        case 13:
          return "SI";
        default:
          return "";
      }
    }

    /// <summary>
    /// The inverse of the method above: each code it accepts gives back the same number the int
    /// overload maps from, and any other code gives -1.
    /// </summary>
    private int ConvertDocumentType(string docType) {
      switch (docType) {
        case "PG":
          return 59;
        case "PP":
          return 22;
        case "PI":
          return 18;
        case "SS":
          return 17;
        case "SD":
          return 15;
        case "SI":
          return 13;
        default:
          return -1;
      }
    }

    /// <summary>
    /// Listed types, including "QC", always give "NA"; otherwise the sign of the quantity decides:
    /// 5 gives "UP", -3 gives "DW", and 0 gives "NA".
    /// </summary>
    private string GetDirection(string docType, double quantity) {
      switch (docType) {
        case "17":
        case "22":
        case "132":
        case "163":
        case "164":
        case "165":
        case "166":
        case "QC":
          return "NA";
      }

      if (quantity > 0) {
        return "UP";
      }

      if (quantity < 0) {
        return "DW";
      }

      return "NA";
    }

    /// <summary>
    /// Passes the item code with each single quote doubled, together with SystemNo; the batch is
    /// not passed here.
    /// </summary>
    private CylaLia.Core.DI.Database.CTRecordset GetDocumentData() {
      var queries = new ItemDetailsBaseQuerties();
      // Doubling quotes keeps a value such as O'Brien from ending the SQL string literal early.
      return queries.GetBatchTraceabilityDocumentSqlQuery("", this.ItemCode.Replace("'", "''"), this.SystemNo);
    }

    private CylaLia.Core.DI.Database.CTRecordset GetComplaintData(int documentId, string transType) {
      var queries = new ItemDetailsBaseQuerties();
      // Both the item code and the batch have their single quotes doubled before they reach the
      // query builder.
      return queries.GetBatchTraceabilityComplaintSqlQuery("", this.ItemCode.Replace("'", "''"), this.Batch.Replace("'", "''"), documentId, transType);
    }

    private CylaLia.Core.DI.Database.CTRecordset GetManufacturingOrderData(int docType, int docNo) {
      var queries = new ItemDetailsBaseQuerties();
      return queries.GetBatchTraceabilityManufacturingOrderSqlQuery("", this.ItemCode.Replace("'", "''"), this.Batch.Replace("'", "''"), docType, docNo);
    }

    private CylaLia.Core.DI.Database.CTRecordset GetQualityControlTestData() {
      var queries = new ItemDetailsBaseQuerties();
      return queries.GetBatchTraceabilityQualityControlTestSqlQuery("", this.ItemCode.Replace("'", "''"), this.Batch.Replace("'", "''"));
    }
  }
}
