// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// record set the screens name SAPRecordset (made with a token, read by fields, handed between
// screens through FormDataHolder); it reads the company database as CTRecordset does.
namespace CylaLia.Core.DI.Database
{
    public partial class SAPRecordset : CTRecordset
    {
        public SAPRecordset(string token = "") : base(token)
        {
        }
    }
}
