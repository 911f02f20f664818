// Stand-in for the ERP's DI API (SAPbobsCOM): the bridge object's local currency look-up.

namespace SAPbobsCOM
{
    public partial class SBObob
    {
        /// <summary>The company's local currency (OADM.MainCurncy), one row, one field.</summary>
        public Recordset GetLocalCurrency()
        {
            return Query("SELECT \"MainCurncy\" FROM \"OADM\" ORDER BY \"Code\" LIMIT 1");
        }
    }
}
