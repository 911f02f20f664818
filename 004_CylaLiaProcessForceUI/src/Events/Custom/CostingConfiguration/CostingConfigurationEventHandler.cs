/*
 * After a choose-from-list pick on the costing configuration form, writes the chosen code into the
 * form's header cost center field and marks the form as changed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
  [EnableEvent(frmType: "CT_PC_OCCF")]
  class CostingConfigurationEventHandler : ApplicationItemEvent
  {
    [Log]
    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
      var cflEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
      // Nothing is written when no objects were selected.
      if (cflEvent.SelectedObjects != null)
      {
        var config = itemEvent.CurrentForm;

        try
        {
          config.Freeze(true);
          if (cflEvent.ChooseFromListUID == "CFL_OCCT")
          {
            string additionalCostCenter = cflEvent.SelectedObjects.GetValue("Code", 0);
            config.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, additionalCostCenter);
            // Moving from OK to update mode lets the new value be saved; other modes, such as add,
            // stay as they are.
            if (config.Mode == BoFormMode.fm_OK_MODE)
              config.Mode = BoFormMode.fm_UPDATE_MODE;
          }
        }
        finally
        {
          // Unfreezing in finally keeps the form redrawing even if reading the selection throws.
          config.Freeze(false);
        }
      }
    }

    [Log]
    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      return itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
    }

  }
}
