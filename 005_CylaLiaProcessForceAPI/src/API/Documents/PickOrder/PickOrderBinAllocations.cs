namespace CylaLia.ProcessForce.API.Documents.PickOrder
{
    public partial interface IPickOrderBinAllocations
    {
        /// <summary>The code of the allocation's bin (OBIN of U_BinAbsEntry).</summary>
        string BinCode { get; }
    }

    public partial class PickOrderBinAllocations
    {
        public string BinCode
        {
            get { return CylaLia.Core.DI.Tools.ItemUtils.GetBinCode(MasterBean.Token, U_BinAbsEntry); }
        }
    }
}
