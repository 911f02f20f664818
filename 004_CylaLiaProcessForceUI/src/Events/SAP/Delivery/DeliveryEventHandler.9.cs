/*
 * Handles SAP item events for forms of type "140". After such a form loads, it runs the delivery
 * form updater on it. If the update throws, the error is shown on the status bar with the
 * exception message. HandleEvent keeps the handler limited to that form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    [LogMessageInterpolationLimit(0), Log(AttributeTargetElements = MulticastTargets.Method, AttributeExclude = false, AttributePriority = 0, Level = LogLevel.Default), Log(AttributeTargetTypeAttributes = MulticastAttributes.External | MulticastAttributes.Internal, AttributeTargetElements = MulticastTargets.Method, Level = LogLevel.Debug)]
    internal class DeliveryEventHandler : ApplicationItemEvent
    {
        public DeliveryEventHandler() { }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The same "140" type code that HandleEvent and the EnableEvent attribute check is
                // passed to the updater.
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (Exception ex)
            {
                // The exception is shown to the user instead of being rethrown, so a failed update
                // does not propagate out of the load event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", new object[] { ex.Message });
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140")
                {
                }
            }
        }
        /// <summary>
        /// The handler receives only events whose FormTypeEx equals "140"; every other form type
        /// returns false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "140";
        }
    }
}
