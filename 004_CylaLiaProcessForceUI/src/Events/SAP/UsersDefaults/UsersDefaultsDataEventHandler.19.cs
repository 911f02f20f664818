/*
 * Reacts to data events on form type "153": once a record on that form is added or updated, it
 * calls SapMenuInitializer.SetProductionMenu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Model;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
  [EnableEvent("153")]
  class UsersDefaultsDataEventHandler : ApplicationDataEvent
  {
    /// <summary>
    /// Only events whose FormTypeEx is "153" pass this filter and reach the handlers below.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    { 
      return businessObjectInfo.FormTypeEx == "153";
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      SapMenuInitializer.SetProductionMenu();
    }

    /// <summary>
    /// Updates trigger the same menu call as adds.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      SapMenuInitializer.SetProductionMenu();
    }

  }
}
