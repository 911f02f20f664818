/*
 * Records which row was right-clicked on forms of type "711". The row number from the event is
 * stored in FormDataHolder under the form type and the key "RowClicked". Only the before hook
 * acts, and the after hook is empty.
 */
using System;
using System.Windows;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Models.Projects;
using CylaLia.ProcessForce.States;
using CylaLia.ProcessForce.UI.Extensions;
using CylaLia.ProcessForce.UI.Projects;
using CylaLia.ProcessForce.UI.Projects.Manager;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent,string formTypeEx)
        {
            try
            {
                // The row is stored only when the formTypeEx argument is exactly "711", which is
                // an ordinal, case-sensitive match.
                if (formTypeEx.Equals("711"))
                {
                    // The key uses eventInfo.FormTypeEx rather than the formTypeEx argument, so
                    // any reader must look it up with that same form type and "RowClicked".
                    FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// This hook is empty and leaves eventInfo unchanged.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
