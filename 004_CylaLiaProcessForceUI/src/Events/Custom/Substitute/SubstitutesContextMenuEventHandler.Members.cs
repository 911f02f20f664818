using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    partial class SubstitutesContextMenuEventHandler
    {
        /// <summary>The client's Add (new record) menu.</summary>
        private readonly string AddButton = "1282";

        /// <summary>The client's Find menu.</summary>
        private readonly string FindButton = "1281";

        /// <summary>The form of the last Add or Find click.</summary>
        private Form form;
    }
}
