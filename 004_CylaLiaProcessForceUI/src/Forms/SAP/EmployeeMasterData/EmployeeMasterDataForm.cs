/*
 * Holds the form type "60100", the UIDs of the departments and branches combos, two context menu
 * UIDs and two static string-to-string maps.
 */
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.XML;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.ProcessForce.Tools.Enums;

namespace CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData
{
    class EmployeeMasterDataForm
    {    

        public const string FormTypeEx = "60100";

        internal class Controls
        {
            public const string DepartmentsComboBox = "45";
            public const string BranchesComboBox = "46";
        }
        internal class ContextMenu
        {
            public const string EmployeeCalendar = "EmpCal";
            public const string EmployeeCalendarView = "EmpCalVw";
        }
        /// <summary>
        /// Both maps are static and shared by every caller; the capacity of 1 only sizes the
        /// initial storage, and each map grows as entries are added.
        /// </summary>
        public static Dictionary<string, string> EmployeeDepartmentsFormBindings = new Dictionary<string, string>(1);
        public static Dictionary<string, string> EmployeeBranchesFormBindings = new Dictionary<string, string>(1);
    }
}
