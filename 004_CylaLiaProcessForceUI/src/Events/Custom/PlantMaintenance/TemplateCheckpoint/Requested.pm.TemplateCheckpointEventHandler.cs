using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    internal partial class TemplateCheckpointEventHandler
    {
        /// <summary>The items of the checkpoint's form that its constructor lists for validation.</summary>
        private List<string> _validateItems;

        /// <summary>A finding as the checkpoint's import compares it: its code, description, class, category and general flag, the user's selection, and the follow-up order data.</summary>
        public partial class Finding
        {
            public string Code { get; set; }
            public string Description { get; set; }
            public string ClassCode { get; set; }
            public string CategoryCode { get; set; }
            public bool General { get; set; }
            public bool Selected { get; set; }
            public string TemplateMO { get; set; }
            public MaintenanceOrderStatus MOStatus { get; set; }
            public string MOPriority { get; set; }
            public string MemoFolluwUp { get; set; }
        }
    }
}
