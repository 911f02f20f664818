/*
 * Rebuilds the production menu after a record on form type "153" is added or updated: HandleEvent
 * filters data events by form type, and both after-handlers call
 * SapMenuInitializer.SetProductionMenu.
 */
using System;
using CylaLia.Core.Diagnostics.Aspects;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.Application.Menu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Application;


namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    [ExtremeLoggingAspect]
    class UsersDefaultsDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true when FormTypeEx equals "153", the same value given to EnableEvent; any
            // other form type returns false.
            return businessObjectInfo.FormTypeEx == "153";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SapMenuInitializer.SetProductionMenu();
            }
            catch (Exception)
            {
                // The bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { 
                // An update repeats the menu rebuild done after an add.
                SapMenuInitializer.SetProductionMenu();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
