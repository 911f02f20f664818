/*
 * Holds the string IDs of the preferred vendors form's header item code field, its label, the
 * vendor grid and that grid's business partner code column, so code can look these items up by
 * name.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PreferredVendors
{
    using SAPbouiCOM;

    internal partial class PreferredVendorsForm
    {
        internal sealed partial class Controls
        {
            internal partial class Header
            {
                public const string ItemCodeId = "ItemCode";
                public const string ItemCodeLabelId = "ItemCodeLbl";
            }

            internal partial class Rows
            {
                public const string VendorRowsId = "Grid0";

                internal partial class Columns
                {
                    public const string BPCode = "BPCode";
                }
            }
        }
    }
}
