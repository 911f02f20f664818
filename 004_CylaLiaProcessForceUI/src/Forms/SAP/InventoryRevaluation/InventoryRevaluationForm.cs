/*
 * Gathers the item and column UIDs of the inventory revaluation form and the table and field names
 * of its two database data sources. They are nested constant classes, so callers name a control or
 * a data source field through one place instead of repeating the raw strings.
 */
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Forms.SAP.InventoryRevaluation
{
    class InventoryRevaluationForm
    {
        public const string FormTypeEx = "70001";

        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";

            internal class Items
            {
                public const string Matrix = "41";

                /// <summary>
                /// Each column UID here has a field with the same name in MRV1.Columns below. For
                /// example, the NewCost column "2" matches field Price, and CurrentCost "3" matches
                /// RActPrice.
                /// </summary>
                internal class Columns
                {
                    public const string ItemCode = "6";
                    public const string Warehouse = "4";
                    public const string CurrentCost = "3";
                    public const string NewCost = "2";
                    public const string ValuationMethod = "1025";
                }
            }
        }

        internal class DataSources
        {
            internal class DbDataSources
            {
                /// <summary>
                /// OMRV holds the document-level fields, the entry number and revaluation type.
                /// MRV1 holds the fields that line up with the matrix columns.
                /// </summary>
                internal class OMRV
                {
                    public const string Table = "OMRV";

                    internal class Columns
                    {
                        public const string DocumentNo = "DocEntry";
                        public const string RevaluationType = "RevalType";
                    }
                }

                internal class MRV1
                {
                    public const string Table = "MRV1";

                    internal class Columns
                    {
                        public const string ItemCode = "ItemCode";
                        public const string Warehouse = "WhsCode";
                        public const string CurrentCost = "RActPrice";
                        public const string NewCost = "Price";
                        public const string ValuationMethod = "EvalSystem";
                    }
                }
            }
        }
    }
}
