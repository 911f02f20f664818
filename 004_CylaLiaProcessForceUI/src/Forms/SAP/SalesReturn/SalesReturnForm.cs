/*
 * Lists the UIDs for the sales return form (type "180"): the content matrix "38" with the item
 * code column and three U_ complaint columns, plus choose-from-lists for the complaint document id
 * and the item code. The values match PurchaseGoodsReturnForm, which differs only in its form type
 * "182".
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.SalesReturn
{
    class SalesReturnForm
    {
        #region Consts

        public const string FormTypeEx = "180";

        #endregion
        public SalesReturnForm()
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
            /// <summary>
            /// This CFL id has the same member name as the U_CmplDocEntry column but is a different
            /// string; the two must not be swapped.
            /// </summary>
            public const string ComplaintDocumentId = "CFL_ComplaintDocumentId";
            public const string ItemCode = "6";
        }

        #endregion
    }
}
