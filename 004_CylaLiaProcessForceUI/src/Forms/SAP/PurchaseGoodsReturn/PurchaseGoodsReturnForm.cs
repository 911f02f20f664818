/*
 * Lists the UIDs for the purchase goods return form (type "182"): the content matrix "38" with the
 * item code column and three U_ complaint columns, plus choose-from-lists for the complaint
 * document id and the item code. SalesReturnForm declares the same matrix, columns and list ids
 * for form "180".
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.PurchaseGoodsReturn
{
    class PurchaseGoodsReturnForm
    {
        #region Consts

        public const string FormTypeEx = "182";

        #endregion
        public PurchaseGoodsReturnForm()
        {
        }

        #region Controls

        internal class Controls
        {
            public Controls()
            {

            }

            internal class Content
            {
                public const string Matrix = "38";

                public Content()
                {
                }

                internal class Columns
                {
                    public const string ItemCode = "1";
                    /// <summary>
                    /// Columns.ComplaintDocumentId and ChooseFromLists.ComplaintDocumentId share a
                    /// member name but hold different strings: one is the U_ column, the other the
                    /// CFL id.
                    /// </summary>
                    public const string ComplaintDocumentId = "U_CmplDocEntry";
                    public const string ComplaintNo = "U_CmplDocNum";
                    public const string ComplaintSeries = "U_CmplSeries";

                    public Columns()
                    {
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
            public const string ComplaintDocumentId = "CFL_ComplaintDocumentId";
            public const string ItemCode = "6";
        }

        #endregion
    }
}
