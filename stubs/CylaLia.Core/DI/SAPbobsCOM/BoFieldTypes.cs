// Replacement of the maker's framework (CylaLia.Core), written from its callers: the framework's
// own names of the DI API's user field types (the callers cast them to the number the DI API takes).
namespace CylaLia.Core.DI.SAPbobsCOM
{
    public enum BoFieldTypes
    {
        db_Alpha = global::SAPbobsCOM.BoFieldTypes.db_Alpha,
        db_Memo = global::SAPbobsCOM.BoFieldTypes.db_Memo,
    }
}
