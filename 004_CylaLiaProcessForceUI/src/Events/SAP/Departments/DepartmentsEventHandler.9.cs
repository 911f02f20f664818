/*
 * When a departments form of type "942" closes, it also closes the form that the employee master
 * data form's bindings map links to that form's UID. Any exception raised while doing this is
 * caught and ignored.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent("942")]
    [LogMessageInterpolationLimit(0), Log(AttributeTargetElements = MulticastTargets.Method, AttributeExclude = false, AttributePriority = 0, Level = LogLevel.Default), Log(AttributeTargetTypeAttributes = MulticastAttributes.External | MulticastAttributes.Internal, AttributeTargetElements = MulticastTargets.Method, Level = LogLevel.Debug)]
    internal class DepartmentsEventHandler : ApplicationItemEvent
    {
        public DepartmentsEventHandler() { }
        public override void OnFormCloseAfter(string FormUID,ref PItemEvent itemEvent)
        {
            try
            {
                // Only departments forms registered in the bindings map cause a second close;
                // other forms of this type close alone.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    // The map value is used as the UID of the linked form, and any exception from
                    // this lookup or the close is swallowed below.
                    SAPbouiCOM.Form close = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    if (close != null)
                        close.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "942";
        }
    }
}
