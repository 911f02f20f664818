/*
 * Holds the string IDs that code uses for a goods issue form's OK and Cancel buttons, its contents
 * matrix and that matrix's columns. Nested classes group the IDs so they are referenced by name
 * rather than as literals.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.GoodsIssue
{
    internal class GoodsIssueForm
    {
        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";

            internal class Contents
            {
                public const string Matrix = "13";
                internal class Columns
                {
                    public const string ItemCode = "1";
                    public const string Quantity = "9";
                    public const string WarehouseCode = "15";
                }
            }
        }

        /// <summary>
        /// These IDs are for choose-from-list objects, a separate namespace from the control IDs
        /// above.
        /// </summary>
        internal class ChooseFromLists
        {
            public const string ItemCode = "1";
            public const string WarehouseCode = "3";
        }
    }
}
