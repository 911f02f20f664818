/*
 * Holds constants for a delivery form with form type "140", covering button, matrix, column,
 * choose-from-list and user data source UIDs. It also holds a static map from string keys to
 * QcData objects.
 */
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.XML;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.DataAccess;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Forms.SAP.ProductionReceipt;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.UI.Forms.SAP.Delivery
{
    class DeliveryForm
    {
        public const string FormTypeEx = "140";

        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";
            internal class Items
            {
                public const string Matrix = "38";
                internal class Columns
                {
                    public const string ItemCode = "1";
                    public const string Quantity = "11";
                    public const string WarehouseCode = "24";
                    public const string LocationCode = "U_LocCode";
                }
            }
        }
        internal class ChooseFromLists
        {
            public const string ItemCode = "6";
            public const string WarehouseCode = "22";
            public const string LocationCode = "CFL_LocCode";
        }
        /// <summary>
        /// This field is static, so one dictionary is shared by every use of the form for the life
        /// of the process; entries stay until something removes them.
        /// </summary>
        public static Dictionary<string, QcData> QualityControlData = new Dictionary<string, QcData>();
        internal class DataSources
        {
            internal class UserDataSource
            {
                public const string GoodsReceiptPOSelectorUID = "SelectorID";
            }
        }
    }

    /// <summary>
    /// Groups an item code, a business partner code and a document entry with the batch and serial
    /// numbers that belong to them.
    /// </summary>
    internal class QcData
    {
        public string ItemCode { get; set; }
        public string BpCode { get; set; }
        public int DocEntry { get; set; }
        public List<string> Batches { get; set; }
        public List<int> SerialNo { get; set; }

        /// <summary>
        /// Both lists start empty, so callers can add batches or serial numbers without a null
        /// check.
        /// </summary>
        public QcData()
        {
            Batches = new List<string>();
            SerialNo = new List<int>();
        }

    }
}
