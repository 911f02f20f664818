// Stand-in for the ERP client's UI API (SAPbouiCOM), written from its callers in this repo: the
// linked object types the add-on casts to BoFormObjectEnum to open the client's document screens
// (so each has the value of the screen of the same document).

namespace SAPbouiCOM
{
    public enum BoLinkedObjectType
    {
        lf_PurchaseRequest = BoFormObjectEnum.fo_PurchaseRequest,
        lf_PurchaseQuotation = BoFormObjectEnum.fo_PurchaseQuotation,
    }
}
