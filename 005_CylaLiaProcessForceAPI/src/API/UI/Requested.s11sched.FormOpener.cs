using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>Opens the client's employee master data of the employee given.</summary>
        public static Form OpenEmployeeMasterData(int empId)
        {
            return ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee, string.Empty, empId.ToString());
        }
    }
}
