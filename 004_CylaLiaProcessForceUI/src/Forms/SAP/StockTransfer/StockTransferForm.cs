/*
 * Holds the form type identifier "940" for the stock transfer form.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.StockTransfer
{
  internal class StockTransferForm
  {

    public const string FormTypeEx = "940";

  }

}
