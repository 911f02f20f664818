/*
 * Contract pairing a CostAccounting instance with before and after handlers that take SAPbouiCOM
 * BusinessObjectInfo by reference.
 */
using SAPbouiCOM;



namespace CylaLia.ProcessForce.CostAccounting
{
    public interface ICostAccountingFormDataEvent
    {
        CostAccounting oCostAccounting { get; set; }
        bool CostAccountingBefore(ref BusinessObjectInfo businessObjectInfo);
        void CostAccountingAfter(ref BusinessObjectInfo businessObjectInfo);
    }
}
