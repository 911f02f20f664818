/*
 * Holds the string identifiers for a form that works with SapBoDocuments: the names of its data
 * tables and their columns, a user data source, and context menu ids. It also keeps static state
 * shared by every user of the class: per-key lists of row numbers for batch-managed and
 * serial-number-managed items, a string-to-int map of context menu events, and a lazily built map
 * of allowed form types. Because all of this state is static, each form instance reads and writes
 * the same dictionaries.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.Tools.Enums;

namespace CylaLia.ProcessForce.UI.Forms.Global.SapBoDocument
{
  class SapBoDocumentForm
  {

    internal class DataSources
    {
      internal class DataTables
      {
        internal class Items
        {
          /// <summary>
          /// Column constant names often differ from the stored strings. For example,
          /// ManagementType is "MngType", so lookups must go through these constants rather than
          /// the member names.
          /// </summary>
          public const string DataTable = "ItemsDt";
          internal class Columns
          {

            public const string RowNo = "RowNo";
            public const string DocumentEntry = "DocEntry";
            public const string LineNumber = "LineNum";
            public const string ItemCode = "ItemCode";
            public const string Quantity = "Quantity";
            public const string ManagementType = "MngType";
            public const string WarehouseCode = "WhsCode";
          }
        }
        internal class SerialNumbers
        {
          public const string DataTable = "SerialsDt";
          internal class Columns
          {

            public const string RowNo = "RowNo";
            /// <summary>
            /// Serial rows carry BaseDocEntry and BaseLineNum as well as their own LineNum, so a
            /// row holds two separate line numbers.
            /// </summary>
            public const string BaseDocumentEntry = "BaseDocEntry";
            public const string BaseLineNumber = "BaseLineNum";
            public const string LineNumber = "LineNum";
            public const string SystemSerialNumber = "SysNumber";
            /// <summary>
            /// InternalSerialNumber here and BatchNumber in Batches both resolve to "DistNumber",
            /// and BatchId resolves to "LotNumber".
            /// </summary>
            public const string InternalSerialNumber = "DistNumber";
            public const string ManufacturerSerialNumber = "MnfNumber";
            public const string BatchId = "LotNumber";
          }

        }

        internal class Batches
        {
          public const string DataTable = "BatchesDt";
          internal class Columns
          {
            public const string RowNo = "RowNo";
            public const string BaseDocumentEntry = "BaseDocEntry";
            public const string BaseLineNumber = "BaseLineNum";
            public const string LineNumber = "LineNum";
            public const string BatchNumber = "DistNumber";
            public const string Quantity = "Quantity";
          }
        }

        /// <summary>
        /// These license plate groups are structs rather than classes, but their constants are read
        /// the same way, such as LicenesPlateSerialNumbers.DataTable.
        /// </summary>
        public struct LicenesPlateSerialNumbers
        {
          public const string DataTable = "LPLSerialNumbers";
          public struct Columns
          {
            public const string Code = "Code";
            public const string LineNum = "LineNum";
            public const string LplCode = "LplCode";
            public const string LplItmsCode = "LplItmsCode";
            public const string LplSerialNumCode = "LplSerialNumCode";
            public const string SnSySNumber = "SnSysNumber";
            public const string SnDistNumber = "SnDistNumber";
            public const string SnMnfSerial = "SnMnfSerial";
            public const string SnLotNumber = "SnLotNumber";
          }
        };
        public struct LicensePlateBatchNumbers
        {
          public const string DataTable = "LPLBatchNumbers";
          public struct Columns
          {
            public const string Code = "Code";
            public const string LineNum = "LineNum";
            public const string LplCode = "LplCode";
            public const string LplItmsCode = "LplItmsCode";
            public const string LplBatchNumCode = "LplBatchNumCode";
            public const string Qty = "Qty";
            /// <summary>
            /// Qty and SelectedQty ("SelQty") are separate columns, so a selected amount is stored
            /// apart from the line quantity.
            /// </summary>
            public const string SelectedQty = "SelQty";
          }
        }
        public struct LicensePlateHeaders
        {
          public const string DataTable = "LPLHeader";
          public struct Columns
          {
            public const string Code = "Code";
            public const string LplCode = "LplCode";
            public const string Name = "Name";
            public const string Status = "Status";
            public const string LplGrpCode = "LplGrpCode";
            public const string WhsCode = "WhsCode";
            public const string Remarks = "Remarks";
          }
        }
        public struct LicensePlateItems
        {
          public const string DataTable = "LPLItems";
          public struct Columns
          {
            public const string Code = "Code";
            public const string LineNum = "LineNum";
            public const string ItemCode = "ItemCode";
            public const string Qty = "Qty";
            public const string LplComp = "LplComp";
            public const string LplCode = "LplCode";
            public const string LplItmsCode = "LplItmsCode";
            public const string MngType = "MngType";
            /// <summary>
            /// QtySel and QtyLeft sit beside Qty as distinct columns of the same table.
            /// </summary>
            public const string QtySel = "QtySel";
            public const string QtyLeft = "QtyLeft";
          }
        }


      }

      internal class UserDataSources
      {
        /// <summary>
        /// FromMainMenu is a user data source id rather than a data table name.
        /// </summary>
        public const string FromMainMenu = "FromMMenu";
      }
    }
    /// <summary>
    /// Menu ids are kept as strings rather than numbers.
    /// </summary>
    internal class ContextMenu
    {
      public const string AddRow = "1292";
      public const string DeleteRow = "1293";
      public const string ReceiptBatchSerialNo = "5896";
      public const string IssueBatchSerialNo = "5946";
    }
    /// <summary>
    /// The setters replace the whole dictionary, so a reference taken before a set keeps pointing
    /// at the old instance.
    /// </summary>
    public static Dictionary<string, List<int>> BatchManagedItemsRows { get => batchManagedItemsRows; set => batchManagedItemsRows = value; }
    public static Dictionary<string, List<int>> SerialNoManagedItemsRows { get => serialNoManagedItemsRows; set => serialNoManagedItemsRows = value; }

    /// <summary>
    /// Stays null until AllowedFormTypes is first read.
    /// </summary>
    static Dictionary<SapBoDocuments, string> allowedFormTypes;
    public static Dictionary<SapBoDocuments, string> AllowedFormTypes
    {
      get
      {
        // The first read builds the map and later reads return that same instance. Because the
        // dictionary itself is returned, callers can change its contents.
        if (allowedFormTypes == null)
        {
          allowedFormTypes = new Dictionary<SapBoDocuments,string>();
          // Only two entries are added. AllowedFormTypes[SapBoDocuments.GoodsReceipt] gives "721",
          // while indexing with any other SapBoDocuments value throws KeyNotFoundException, so use
          // ContainsKey or TryGetValue to test a value.
          allowedFormTypes.Add(SapBoDocuments.GoodsReceipt,"721");
          allowedFormTypes.Add(SapBoDocuments.GoodsReceiptPo,"143");
          return allowedFormTypes;

        }
        else
        {
          return allowedFormTypes;

        }
      }
    }
    public static Dictionary<string, int> ContextMenuEvents { get => contextMenuEvents; set => contextMenuEvents = value; }

    /// <summary>
    /// These are created when the type is initialised, so they are never null unless a setter
    /// assigns null.
    /// </summary>
    static Dictionary<string, List<int>> batchManagedItemsRows = new Dictionary<string, List<int>>();
    static Dictionary<string, List<int>> serialNoManagedItemsRows = new Dictionary<string, List<int>>();
    static Dictionary<string, int> contextMenuEvents = new Dictionary<string, int>();
  }
}
