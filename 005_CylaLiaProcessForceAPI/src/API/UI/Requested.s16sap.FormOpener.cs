// Written from its caller (the business partner screen's context menu): the supplier score card
// screen opened on the partner's card.
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the supplier score card screen (menu DORBEFEN_SSC) on the card of the partner.</summary>
        public static Form OpenSupplierScoreCardReturnForm(string bpCode)
        {
            var rs = new CTRecordset();
            rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OSSC\" WHERE \"U_BpCode\" = @p0", bpCode);
            return OpenMasterDataForm("DORBEFEN_SSC", rs.RecordCount > 0 ? rs.Fields.Item("Code").Value : null);
        }
    }
}
