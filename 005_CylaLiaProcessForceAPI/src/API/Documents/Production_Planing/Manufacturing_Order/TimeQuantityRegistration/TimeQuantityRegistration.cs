/*
 * Declares a time quantity registration and binds it to UDO DORBEFEN_QtyReg over table
 * DORBEFEN_OTQY. Unlike the Code-keyed beans elsewhere here, it derives from AutoIncrementUDOBean
 * and declares no Code or Name member. Each field is a typed pass-through to the inherited Get and
 * Set.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Production_Planing.Manufacturing_Order.TimeQuantityRegistration
{
    /// <summary>
    /// A quantity registered on a manufacturing order's resource line (table DORBEFEN_OTQY, one row
    /// per registration: the order, its resource line, the time type, the quantity, the scrap or
    /// rework reason, the employee).
    /// </summary>
    public interface ITimeQuantityRegistration : IUDOBean, UIUDOBean
    {
        double U_Quantity { get; set; }
        int U_BaseEntry { get; set; }
        int U_BaseLine { get; set; }
        string U_Type { get; set; }
        string U_ReasonCode { get; set; }
        string U_ReasonType { get; set; }
        string U_SourceType { get; set; }
        int U_EmpID { get; set; }
        string U_Remarks { get; set; }
    }

    [UDOObject(ObjectTypes.TimeQuantityRegistration)]
    public class TimeQuantityRegistration : AutoIncrementUDOBean, ITimeQuantityRegistration
    {
        public TimeQuantityRegistration(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_QtyReg"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTQY"; }
        }

        /// <summary>
        /// The quantity is a double, so fractional amounts are kept. The base entry, base line and
        /// employee are int keys, and the type, reason, source and remarks fields are strings.
        /// </summary>
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public string U_Type { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonType { get { return Get<string>(); } set { Set(value); } }
        public string U_SourceType { get { return Get<string>(); } set { Set(value); } }
        public int U_EmpID { get { return Get<int>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
