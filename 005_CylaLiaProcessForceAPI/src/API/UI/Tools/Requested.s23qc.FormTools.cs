using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from their callers: the QC test screen's item handlers (QualityControlTestEventHandler.4.2, .10),
    // which recolour a test result or item property line (row 0: every line) and name a transfer's screen
    // by the "You can also" entry that starts it.
    public static partial class FormTools
    {
        /// <summary>Colours every line of that kind by its result status.</summary>
        public static void SetFontColorInMatrix(Form form, IUDOBean udo, QCMatrixKind kind)
        {
            SetFontColorInMatrix(form, udo, kind, 0);
        }

        /// <summary>Colours the test result line of the 1-based row (every line when 0).</summary>
        public static void ColorQCTestFormTestPropertyMatrix(Form form, IUDOBean udo, int row)
        {
            SetFontColorInMatrix(form, udo, QCMatrixKind.TestResult, row);
        }

        /// <summary>Colours the item property line of the 1-based row (every line when 0).</summary>
        public static void ColorQCTestFormItemPropertyMatrix(Form form, IUDOBean udo, int row)
        {
            SetFontColorInMatrix(form, udo, QCMatrixKind.ItemProperties, row);
        }

        /// <summary>
        /// The text of the QC test's "You can also" entry (the texts the QC test screen gives its entries,
        /// QualityControlTestForm.AddValidateValuesToYouCanAlsoButton); an unknown entry has none.
        /// </summary>
        public static string GetYouCanAlsoButtonItemsTranslation(string itemId)
        {
            bool sample = itemId.StartsWith("ST") && !itemId.StartsWith("STA") || itemId.StartsWith("TR") && !itemId.StartsWith("TRA");
            string action = itemId.StartsWith("ST") ? (sample ? "DORBEFEN_QCTest_CreateStockTransferForSampleSize" : "DORBEFEN_QCTest_CreateStockTransfer")
                : itemId.StartsWith("TR") ? (sample ? "DORBEFEN_QCTest_CreateStockTransferRequestForSampleSize" : "DORBEFEN_QCTest_CreateStockTransferRequest") : null;
            if (itemId == "NC")
                return Translation.GetTranslatedMessage("DORBEFEN_QCTest_CreateNCMRTest");
            if (action == null)
                return string.Empty;
            return string.Format("{0} {1}", Translation.GetTranslatedMessage(action),
                Translation.GetTranslatedMessage(itemId.Contains("->") ? "DORBEFEN_QCTest_StockTransferToQCWarehouse" : "DORBEFEN_QCTest_StockTransferFromQCWarehouse"));
        }
    }
}
