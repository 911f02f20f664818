/*
 * Derives from the application right-click event and overrides its before and after hooks with
 * empty bodies, so this handler takes no action on right-clicks; a static form identifier starts
 * as an empty string.
 */
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.CostAccounting.BOMAnalysis;
using CylaLia.ProcessForce.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
         internal class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent

        {      
            public static string LicensePlateFormUid = string.Empty;

            /// <summary>
            /// The PostSharp Log aspect adds entry and exit logging to each hook, so calls are
            /// still recorded although the bodies are empty.
            /// </summary>
            [Log]
            public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
            {
            }

            [Log]
            public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
            {
            }
        }
}
