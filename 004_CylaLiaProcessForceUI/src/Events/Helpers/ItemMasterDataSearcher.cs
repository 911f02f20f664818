/*
 * Reads the text of item "5" on the active SAP Business One form, and checks through the DI API
 * Items object whether an item exists for a given code. Any exception returns an empty string or
 * false instead.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Helpers {
    class ItemMasterDataSearcher {
        public static string GetItemMasterCode( SAPbouiCOM.Application application ) {
            try {
                return ( ( application.Forms.ActiveForm.Items.Item( "5" ).Specific ) as SAPbouiCOM.EditText ).Value;
            } catch ( Exception ) {
                return string.Empty;
            }
        }

        public static bool IsItemMasterExist( string code, SAPbouiCOM.Application application ) {
            SAPbobsCOM.Items item = null;
            try {
                item = ( application.Company.GetDICompany() as SAPbobsCOM.Company ).GetBusinessObject( BoObjectTypes.oItems ) as SAPbobsCOM.Items;
                return item.GetByKey( code );
            } catch ( Exception ) {
                return false;
            } finally {
                // The Items COM object is released whether GetByKey succeeds or throws. It stays
                // null only if creating it failed.
                if ( item != null ) {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject( item );
                }
            }
        }
    }
}
