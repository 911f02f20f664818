/*
 * Implements the work registration as a UDO bean with two child collections: the manufacturing
 * order operation lines and the employee time lines, each a ChildBeans subclass that names its own
 * table. A second partial part adds string properties for the screen. DS_MorDocEntry and
 * DS_EmployeeId convert the integer ids to and from invariant-culture text. DS_OprCode looks up
 * the operation code in @DORBEFEN_MOR12 by the line's order, routing and routing operation.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using System.Globalization;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.WorkRegistration
{
    [UDOObject(ObjectTypes.WorkRegistration)]
    public class WorkRegistration : UDOBean, IWorkRegistration
    {
        private readonly WorkRegistrationManufacturingOrders manufacturingOrders;
        private readonly WorkRegistrationEmployees employees;

        public WorkRegistration(string token) : base(token)
        {
            // Unlike Team and SimpleProductionPlanning, both children here are registered without
            // a name argument.
            manufacturingOrders = RegisterChild(new WorkRegistrationManufacturingOrders(this));
            employees = RegisterChild(new WorkRegistrationEmployees(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_WorkReg"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OWRG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RefNo { get { return Get<string>(); } set { Set(value); } }
        public double U_WorkResult { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Both properties hand out the collections built in the constructor, typed as their
        /// interfaces.
        /// </summary>
        public IWorkRegistrationManufacturingOrders ManufacturingOrders { get { return manufacturingOrders; } }
        public IWorkRegistrationEmployees Employees { get { return employees; } }
    }

    public partial class WorkRegistrationManufacturingOrders : ChildBeans<IWorkRegistrationManufacturingOrders>, IWorkRegistrationManufacturingOrders
    {
        public WorkRegistrationManufacturingOrders(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_WRG1"; }
        }

        public int U_DocEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_WorkRegCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class WorkRegistrationEmployees : ChildBeans<IWorkRegistrationEmployees>, IWorkRegistrationEmployees
    {
        public WorkRegistrationEmployees(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_WRG2"; }
        }

        public int U_EmpId { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        /// <summary>
        /// Start and end are each split into a date field and a time field, all typed DateTime;
        /// nothing here combines them.
        /// </summary>
        public DateTime U_StartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_QualityTime { get { return Get<int>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.WorkRegistration
{
    public partial interface IWorkRegistrationManufacturingOrders
    {
        /// <summary>The current line's manufacturing order (its DocEntry) as the screen shows it.</summary>
        string DS_MorDocEntry { get; set; }

        /// <summary>The operation code of the current line's routing operation on its manufacturing order.</summary>
        string DS_OprCode { get; }
    }

    public partial interface IWorkRegistrationEmployees
    {
        /// <summary>The current line's employee (empID) as the screen shows it.</summary>
        string DS_EmployeeId { get; set; }
    }

    public partial class WorkRegistrationManufacturingOrders
    {
        public string DS_MorDocEntry
        {
            // Invariant culture fixes the number format, so DocEntry 12345 gives "12345" and
            // parses back the same way whatever culture the client uses.
            get { return U_DocEntry.ToString(CultureInfo.InvariantCulture); }
            // int.Parse throws on empty or non-numeric text, so a blank screen value raises an
            // exception instead of storing 0.
            set { U_DocEntry = int.Parse(value, CultureInfo.InvariantCulture); }
        }

        public string DS_OprCode
        {
            get
            {
                // Each read runs a query. The three key columns pair in order with U_DocEntry,
                // U_RtgCode and U_RtgOprCode, and a null result becomes an empty string.
                return QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "@DORBEFEN_MOR12", "U_OprCode",
                    new[] { "DocEntry", "U_RtgCode", "U_RtgOprCode" }, U_DocEntry, U_RtgCode, U_RtgOprCode) ?? string.Empty;
            }
        }
    }

    public partial class WorkRegistrationEmployees
    {
        public string DS_EmployeeId
        {
            get { return U_EmpId.ToString(CultureInfo.InvariantCulture); }
            // Same rule as DS_MorDocEntry: the text "42" sets U_EmpId to 42, while empty or
            // non-numeric text throws.
            set { U_EmpId = int.Parse(value, CultureInfo.InvariantCulture); }
        }
    }
}
