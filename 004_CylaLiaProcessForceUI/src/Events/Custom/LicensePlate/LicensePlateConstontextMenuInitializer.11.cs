/*
 * Hooks the application right-click event so that, before a context menu opens on a form the
 * packaging-format catalog service reports as an item issue document, an add-license-plate handler
 * is attached to that menu; the after-event does nothing.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Native.Menu;
using CylaLia.ProcessForce.Application.Life;
using CylaLia.ProcessForce.API.Documents.ItemIssueProcess;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Native.Menu.Infra;
using CylaLia.Core.UI.Native.Menu.Infra.Location;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    partial class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        static LicensePlateConstontextMenuInitializer()
        {
            // Gives the shared LicensePlateFormUid an empty string rather than null before any
            // instance exists.
            LicensePlateFormUid = string.Empty;
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Any exception from the catalog lookup or the menu setup is caught and discarded, so
            // it never reaches the caller.
            try
            {
                var isPFM_MovementDocument = CylaLiaPackagingFormatSetup.Instance.CPFCatalogService.isItemIssueDocument(eventInfo.FormUID, false);
                if (isPFM_MovementDocument)
                    ContextMenuHelper.SetEvent(new AddLicensePlateRightClickHandler(), ref eventInfo);
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Left empty: all menu setup happens in the before-event.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
