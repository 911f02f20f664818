/*
 * Holds the string UIDs for the goods receipt PO form (type "143"): the form type, the OK and
 * Cancel buttons, the item matrix and four of its columns, the choose-from-lists for item,
 * warehouse and location, and one user data source. The UIDs are nested by kind, so callers write
 * paths such as Controls.Items.Columns.Quantity. It also keeps one static dictionary of QcData
 * that every caller in the process shares.
 */
using static CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo
{
    class GoodsReceiptPoForm
    {
        public const string FormTypeEx = "143";

        /// <summary>
        /// Static and not readonly, so one dictionary serves every caller for the life of the
        /// process unless a caller replaces it. What its string keys mean is set by the code that
        /// fills it. QcData is reached through the using static import of QualityControlTestTools.
        /// </summary>
        public static Dictionary<string, QcData> QualityControlData = new Dictionary<string, QcData>();

        public GoodsReceiptPoForm()
        {
        }

        #region Controls SAP
        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";

            public Controls()
            {

            }

            internal class Items
            {
                public const string Matrix = "38";

                public Items()
                {
                }

                internal class Columns
                {
                    public const string ItemCode = "1";
                    public const string Quantity = "11";
                    public const string WarehouseCode = "24";
                    /// <summary>
                    /// LocationCode is a U_ column name rather than a number, and it sits beside
                    /// the CFL_LocCode choose-from-list below.
                    /// </summary>
                    public const string LocationCode = "U_LocCode";

                    public Columns()
                    {

                    }
                }
            }
        }
        #endregion

        #region Choose From List
        internal class ChooseFromLists
        {
            public const string ItemCode = "6";
            public const string WarehouseCode = "22";
            public const string LocationCode = "CFL_LocCode";
        }
        #endregion

        internal class DataSources
        {
            public DataSources()
            {

            }

            internal class UserDataSource
            {
                public const string GoodsReceiptPOSelectorUID = "SelectorID";

                public UserDataSource()
                {

                }
            }
        }
    }
}
