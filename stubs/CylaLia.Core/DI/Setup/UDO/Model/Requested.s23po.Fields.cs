// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a user field's type, sub type and size, as the pick order's batch selector reads a system table's
// user fields (GetType hides object.GetType on the interface, as its callers switch on it).
using SAPbobsCOM;

namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public partial interface ICustomField
    {
        new BoFieldTypes GetType();
        BoFldSubTypes GetSubType();
        int GetEditSize();
    }

    public partial class TableCustomField
    {
        public new BoFieldTypes GetType() { return Type; }
        public BoFldSubTypes GetSubType() { return SubType; }
        public int GetEditSize() { return EditSize; }
    }
}
