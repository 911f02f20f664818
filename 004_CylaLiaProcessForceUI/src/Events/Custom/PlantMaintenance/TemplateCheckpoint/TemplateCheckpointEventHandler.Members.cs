using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    internal partial class TemplateCheckpointEventHandler
    {
        // The items the constructor lists for validation.
        private List<string> _validateItems;

        /// <summary>A finding of the checkpoint's findings list, as its constructor fills it.</summary>
        public partial class Finding
        {
            public string Code { get; set; }
            public string Description { get; set; }
            public string ClassCode { get; set; }
            public string CategoryCode { get; set; }
            public bool General { get; set; }
            public bool Selected { get; set; }
        }
    }
}
