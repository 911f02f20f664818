using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    partial class ItemDetailsEventHandler
    {
        /// <summary>The items whose changed value refreshes the form through the document (set in the constructor).</summary>
        private List<string> controlsToValidate;

        /// <summary>The items of the planning data tab (set in the constructor).</summary>
        private List<string> planningDataTabControls;

        /// <summary>Whether the next press on the attachments matrix is let through (set by the display button).</summary>
        private bool isDisplayAttachment;
    }
}
