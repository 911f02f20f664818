/*
 * Declares only a form type string, "943", and has no other members.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.XML;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.ProcessForce.Tools.Enums;

namespace CylaLia.ProcessForce.UI.Forms.SAP.Branches
{
    class BranchesForm
    {
        public const string FormType = "943";
    }
}
