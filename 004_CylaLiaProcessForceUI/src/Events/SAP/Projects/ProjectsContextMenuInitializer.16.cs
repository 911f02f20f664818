/*
 * Stores the row that was right-clicked on forms of type 711 in FormDataHolder, under the form
 * type and the key "RowClicked", during the before-click step. The after-click override performs
 * no work, so the store happens only once per right-click.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using Framework = CylaLia.Core.DI.Framework;
using CylaLia.ProcessForce.AddOn.Resources.Translations.UI;
using CylaLia.Core.DI;
using StatusBarTools = CylaLia.Core.UI.Tools.StatusBarTools;
using CylaLia.ProcessForce.AddOn.Resources.Translations;
using BaseCore.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    { 
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // This compares the formTypeEx argument with "711" using ordinal, case-sensitive
                // equality, while the stored resource is keyed by eventInfo.FormTypeEx instead.
                if (formTypeEx.Equals("711"))
                {
                    FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
                }
            }
            catch (Exception) { throw; }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
