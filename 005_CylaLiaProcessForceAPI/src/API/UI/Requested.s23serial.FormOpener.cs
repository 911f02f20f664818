using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the client's bin location master data (object 10000206) on the bin with the code given.</summary>
        public static Form OpenBinMasterData(string binCode)
        {
            int? absEntry = QueryManager.ExecuteSimpleQuery<int?>(string.Empty, "OBIN", "AbsEntry", "BinCode", binCode);
            return ConnectionHolder.Application.OpenForm((BoFormObjectEnum)10000206, string.Empty, absEntry?.ToString() ?? string.Empty);
        }
    }
}
