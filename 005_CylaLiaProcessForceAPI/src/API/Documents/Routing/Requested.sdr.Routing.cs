using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    // Called by the distribution rule selection screen's handler once it has written the chosen
    // rules into the routing's resource lines.
    public partial class Routing
    {
        /// <summary>Writes the resource lines (where the distribution rules are) to the routing form.</summary>
        public void LoadToFormDistibutionRules(Form form)
        {
            LoadToForm(form, "OperationResources");
        }
    }
}
