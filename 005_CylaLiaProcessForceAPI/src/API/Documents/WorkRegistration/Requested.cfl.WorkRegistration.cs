using System.Globalization;
using CylaLia.Core.DI.Database;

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
            get { return U_DocEntry.ToString(CultureInfo.InvariantCulture); }
            set { U_DocEntry = int.Parse(value, CultureInfo.InvariantCulture); }
        }

        public string DS_OprCode
        {
            get
            {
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
            set { U_EmpId = int.Parse(value, CultureInfo.InvariantCulture); }
        }
    }
}
