/*
 * Declares only the form type string "942" and nothing else.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.XML;
using CylaLia.ProcessForce.Tools.Enums;
using CylaLia.Core.DI.Database.Queries;

namespace CylaLia.ProcessForce.UI.Forms.SAP.Departments
{
    class DepartmentsForm
    {
        public const string FormType = "942";
    }
}
