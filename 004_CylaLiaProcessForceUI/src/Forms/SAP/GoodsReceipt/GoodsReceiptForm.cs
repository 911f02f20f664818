/*
 * Holds the goods receipt form's identifiers as constants: its form type, buttons, item matrix
 * columns, choose-from-lists, a user data source and two context-menu entries. It also keeps one
 * static dictionary of quality-control data keyed by string, which any code can read or change.
 */
using static CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt
{
    internal class GoodsReceiptForm
    {
        public const string FormTypeEx = "721";
        /// <summary>
        /// Being static and created on first use of the class, one dictionary is shared by every
        /// caller for the life of the process.
        /// </summary>
        public static Dictionary<string, QcData> QualityControlData = new Dictionary<string, QcData>();

        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";

            internal class Items
            {
                public const string Matrix = "13";

                internal class Columns
                {
                    public const string ItemCode = "1";
                    public const string Quantity = "9";
                    public const string WarehouseCode = "15";
                    /// <summary>
                    /// Unlike the numeric IDs of the other columns, this column is referenced by a
                    /// named string.
                    /// </summary>
                    public const string LocationCode = "U_LocCode";
                }
            }
        }

        internal class ChooseFromLists
        {
            public const string ItemCode = "1";
            public const string WarehouseCode = "3";
            public const string LocationCode = "CFL_LocCode";
        }

        internal class DataSources
        {
            internal class UserDataSource
            {
                /// <summary>
                /// Names a user data source on the form, separate from the control IDs in Controls.
                /// </summary>
                public const string GoodsReceiptSelectorUID = "SelectorID";
            }
        }

        internal class ContextMenu
        {
            /// <summary>
            /// The two context-menu IDs must differ so a menu event can tell which entry was
            /// chosen.
            /// </summary>
            public const string CreateQualityControlTest = "CrQCT";
            public const string CreateQcTestDocument = "QcTestDoc";
        }
    }
}
