/*
 * Handles application data events and returns true only for business objects whose extended form
 * type is "65051".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Extensibility;
using PostSharp;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Formatters;
using CylaLia.Core.Models;
using CylaLia.Core.UI.Events.SAP.EventHandlers;
using PostSharp.Patterns.Diagnostics;
using static CylaLia.ProcessForce.UI.Constraints.BusinessDistributionRuleConstraints;
using CylaLia.ProcessForce.UI.Constraints;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    /// <summary>
    /// The attribute argument and the string compared in HandleEvent are the same form type, so
    /// change both together or they will disagree.
    /// </summary>
    [EnableEvent("65051")]
    internal class SerialNumberDetailsDataEventHandler : ApplicationDataEvent
    {
        public SerialNumberDetailsDataEventHandler() : base() { }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The ref argument is only read here, never reassigned.
            return businessObjectInfo.FormTypeEx == "65051";
        }
    }
}
