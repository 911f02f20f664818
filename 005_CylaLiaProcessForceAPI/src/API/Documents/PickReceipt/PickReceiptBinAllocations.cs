/*
 * Gives each bin allocation line a read-only bin code, looked up from U_BinAbsEntry with the
 * header bean's token on every read rather than stored in the allocation table.
 */
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.PickReceipt
{
    public partial interface IPickReceiptBinAllocations
    {
        /// <summary>The code of the allocation's bin (OBIN of U_BinAbsEntry).</summary>
        string BinCode { get; }
    }

    public partial class PickReceiptBinAllocations
    {
        public string BinCode
        {
            get { return CylaLia.Core.DI.Tools.ItemUtils.GetBinCode(MasterBean.Token, U_BinAbsEntry); }
        }
    }
}
