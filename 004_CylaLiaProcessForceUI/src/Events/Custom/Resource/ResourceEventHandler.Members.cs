namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    internal partial class ResourceEventHandler
    {
        /// <summary>Set while the attachment display button opens the attachment matrix's file cell.</summary>
        private bool isDisplayAttachment;

        /// <summary>Set when OK was pressed in update mode, for the step after the press.</summary>
        private bool wasUpdateMode;
    }
}
