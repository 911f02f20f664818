/*
 * Configures the transaction-document controls of a quality control test form from a two-letter
 * transaction type code. Each of the four static helpers takes the form and the code, finds one
 * item or user data source by its UID, and branches on the code to set a choose-from-list, a link
 * target, a default series value, or the list of series choices. They share no state and only
 * write to the form, so they can run in any order. Each method handles a different set of codes,
 * so one code can configure some controls and leave others as they were.
 */
using System;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// Points the document-number edit text at the choose-from-list that matches the
        /// transaction type.
        /// </summary>
        [Log(Level = LogLevel.Debug)]
        [Log(Level = LogLevel.Warning)]
        internal static void SetChooseFromListTransactionDocument(SAPbouiCOM.Form form, string transType)
        {
            var transDocNumber = form.Items.Item("MnfDcNTbx").Specific as SAPbouiCOM.EditText;

            // A code not listed here, or a null code, matches no case and leaves the previously
            // assigned ChooseFromListUID in place.
            switch (transType)
            {
                // MN and MO share one list, just as BT, ST and IT share the stock transfer list
                // further down.
                case "MN":
                case "MO":
                    transDocNumber.ChooseFromListUID = "CFL_ManOrderDocNum";
                    break;
                case "PG":
                    transDocNumber.ChooseFromListUID = "CFL_GoodsReceiptPO";
                    break;
                case "GR":
                    transDocNumber.ChooseFromListUID = "CFL_GoodsReceipt";
                    break;
                case "PP":
                    transDocNumber.ChooseFromListUID = "CFL_PurchaseOrder";
                    break;
                case "PR":
                    transDocNumber.ChooseFromListUID = "CFL_PickReceipt";
                    break;
                case "PI":
                    transDocNumber.ChooseFromListUID = "CFL_APInvoice";
                    break;
                case "SS":
                    transDocNumber.ChooseFromListUID = "CFL_SalesOrder";
                    break;
                case "SD":
                    transDocNumber.ChooseFromListUID = "CFL_Delivery";
                    break;
                case "SI":
                    transDocNumber.ChooseFromListUID = "CFL_ARInvoice";
                    break;
                case "BT":
                case "ST":
                case "IT":
                    transDocNumber.ChooseFromListUID = "CFL_StockTransfer";
                    break;
            }
        }

        /// <summary>
        /// Sets which business object the document-number link button opens. Only six codes are
        /// handled. MN, MO, GR, PR, BT, ST and IT fall through with no change, so the button keeps
        /// whatever LinkedObject it had before.
        /// </summary>
        [Log(Level = LogLevel.Debug)]
        [Log(Level = LogLevel.Warning)]
        internal static void SetLinkObjectTransactionDocument(SAPbouiCOM.Form form, string transType)
        {
            var transDocLink = form.Items.Item("MnfDcNLnk").Specific as SAPbouiCOM.LinkedButton;

            switch (transType)
            {
                case "PG":
                    transDocLink.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_GoodsReceiptPO;
                    break;
                case "PP":
                    transDocLink.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_PurchaseOrder;
                    break;
                case "PI":
                    transDocLink.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_PurchaseInvoice;
                    break;
                case "SS":
                    transDocLink.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_Order;
                    break;
                case "SD":
                    transDocLink.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_DeliveryNotes;
                    break;
                case "SI":
                    transDocLink.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_Invoice;
                    break;
            }
        }

        [Log(Level = LogLevel.Debug)]
        [Log(Level = LogLevel.Warning)]
        internal static void SetDefaultSeriesForTransactionDocument(SAPbouiCOM.Form form, string transType)
        {
            // The empty string marks an unmatched code. The check below then skips the data source
            // write, so the stored series value stays untouched.
            string objectCode = "";
            switch (transType)
            {
                case "MN":
                case "MO":
                    objectCode = "DORBEFEN_ManufacOrd";
                    break;
                case "PR":
                    objectCode = "DORBEFEN_PickReceipt";
                    break;
                case "PG":
                    // These object codes match the ones passed to LoadSeries in
                    // RefreshDocumentSeriesComboBox for the same transaction types, so the default
                    // series and the combo box choices come from the same document type.
                    objectCode = "20";
                    break;
                case "GR":
                    objectCode = "59"; //goods receipt
                    break;
                case "PP":
                    objectCode = "22";
                    break;
                case "PI":
                    objectCode = "18";
                    break;
                case "SS":
                    objectCode = "17";
                    break;
                case "SD":
                    objectCode = "15";
                    break;
                case "SI":
                    objectCode = "13";
                    break;
                case "BT":
                case "ST":
                case "IT":
                    objectCode = "67";
                    break;
            }

            if (!string.IsNullOrEmpty(objectCode))
            {
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var userDataSource = userDataSources.Item("TrMfSerDs");
                try
                {
                    int series = 0;
                    // The result is written only when positive. For example, 7 is stored as "7",
                    // while 0 or a negative result clears the field to an empty string.
                    var ds = DocumentsHelper.GetDefaultSeriesForDocument("", objectCode, 0, ref series);
                    userDataSource.ValueEx = ds > 0 ? ds.ToString() : "";
                }
                finally
                {
                    // Runs in finally, so the three COM objects obtained above are handed to
                    // ReleaseComObject even when the series lookup or the ValueEx write throws.
                    Memory.ReleaseComObject(new object[] { userDataSource, userDataSources, dataSources });
                }
            }
        }

        /// <summary>
        /// Rebuilds the series combo box so it lists only the series of the document type chosen by
        /// the transaction type.
        /// </summary>
        [Log(Level = LogLevel.Debug)]
        [Log(Level = LogLevel.Warning)]
        internal static void RefreshDocumentSeriesComboBox(SAPbouiCOM.Form form, string transType)
        {
            var seriesComboBox = form.Items.Item("MnfSerCmb").Specific as SAPbouiCOM.ComboBox;
            // Removes entries by index from the last one down until none remain, so each removal
            // targets an index that still exists. With three values it removes index 2, then 1,
            // then 0.
            while (seriesComboBox.ValidValues.Count > 0)
            {
                seriesComboBox.ValidValues.Remove(seriesComboBox.ValidValues.Count - 1,
                    SAPbouiCOM.BoSearchKey.psk_Index);
            }

            // A code matched by no case leaves the combo box empty, because it was already cleared
            // above.
            switch (transType)
            {
                case "MN":
                case "MO":
                    // Manufacturing and pick receipt series are loaded by string object codes,
                    // while the standard documents below use numeric codes. All are loaded in view
                    // mode.
                    seriesComboBox.ValidValues.LoadSeries("DORBEFEN_ManufacOrd",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
                case "PR":
                    seriesComboBox.ValidValues.LoadSeries("DORBEFEN_PickReceipt",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
                case "GR":
                    seriesComboBox.ValidValues.LoadSeries("59",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
                case "PG":
                    seriesComboBox.ValidValues.LoadSeries("20",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
                case "PP":
                    seriesComboBox.ValidValues.LoadSeries("22",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
                case "PI":
                    seriesComboBox.ValidValues.LoadSeries("18",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
                case "SS":
                    seriesComboBox.ValidValues.LoadSeries("17",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
                case "SD":
                    seriesComboBox.ValidValues.LoadSeries("15",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
                case "SI":
                    seriesComboBox.ValidValues.LoadSeries("13",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
                case "BT":
                case "ST":
                case "IT":
                    seriesComboBox.ValidValues.LoadSeries("67",
                        SAPbouiCOM.BoSeriesMode.sf_View);
                    break;
            }
        }
    }
}
