/*
 * Holds the UIDs for the MRP order recommendation form (type "65217"). These are the OK and Cancel
 * buttons, two header edit texts for the planning horizon and the calculation time, and the
 * recommendations matrix with the UIDs of its columns. Callers reach a column as
 * Controls.OrderRecommendationData.Columns.ItemCode.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.SAP.MRP.OrderRecommendation
{
    class OrderRecommendationForm
    {
        public const string FormTypeEx = "65217";

        public OrderRecommendationForm()
        {
        }

        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";
            public const string PlanningHorizonEditText = "1250000219";
            public const string CalculatedAtEditText = "1250000222";
            public Controls()
            {
            }

            internal class OrderRecommendationData
            {
                /// <summary>
                /// The matrix UID "3" is the same string as Columns.DueDate. One names the matrix
                /// item and the other a column inside it, so they are reached through different
                /// objects.
                /// </summary>
                public const string Matrix = "3";
                public OrderRecommendationData()
                {
                }

                internal class Columns 
                {
                    /// <summary>
                    /// Column UIDs do not rise with declaration order and vary in length: RowNo is
                    /// "0", ItemCode "7" comes before ItemName "6", and some run to ten digits.
                    /// Always use each one by name; never compute it from a neighbour.
                    /// </summary>
                    public const string RowNo = "0";
                    public const string Create = "2";
                    public const string OrderType = "8";
                    public const string ItemCode = "7";
                    public const string ItemName = "6";
                    public const string Quantity = "5";
                    public const string UnitOfMeasure = "4";
                    public const string ReleaseDate = "200000033";
                    public const string DueDate = "3";
                    public const string VendorCode = "12";
                    public const string VendorName = "11";
                    public const string UnitPrice = "10000023";
                    public const string Discount = "10000025";
                    public const string PriceAfterDiscount = "10";
                    public const string WarehouseCode = "9";
                    public const string ItemGroupCode = "14";
                    public const string Manufacturer = "13";
                    public const string BarCode = "15";
                    public const string Total = "16";
                    public const string Origin = "1";
                    public const string OriginQuantity = "19";
                    public const string OriginRate = "18";
                    public const string Exception = "20";
                    public const string OrderCode = "21";
                    public const string BusinessPlace = "2000";
                    public const string GrossPrice = "2030002004";
                    public const string MinimumOrderQuantity = "1250002006";
                    public const string OrderMultiple = "1250002008";
                    public const string LeadTime = "1250002010";
                    public const string FromWarehouse = "1250002012";
                    public const string FirstRequestDate = "1320002014";
                    public const string BlanketAgreement = "1980002022";

                    public Columns()
                    {
                    }
                }
            }
        }
    }
}
