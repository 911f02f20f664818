// Replacement of the maker's framework (CylaLia.Core), written from its callers: a field's name
// (without the U_ prefix) and description as the pick selectors read them.
namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public partial interface ICustomField
    {
        string GetName();
        string GetDescription();
    }

    public partial class TableCustomField
    {
        public string GetName() { return Name; }
        public string GetDescription() { return Description; }
    }
}
