/*
 * Copies the cost centre picked in a choose-from-list into the configuration form's data source
 * after the pick, and moves a form in OK mode to update mode so the change is marked for saving.
 * The form is frozen for the update and unfrozen in the finally block, even if a step throws.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("CT_PC_OCCF")]
    class CostingConfigurationEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // With no selection there is nothing to write, and the return comes before the freeze,
            // so no unfreeze is needed.
            if (cflEvent.SelectedObjects == null)
            {
                return;
            }

            var form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);

                var cflUID = cflEvent.ChooseFromListUID;
                switch (cflUID)
                {
                    case "CFL_OCCT":
                        // Only the first selected row is read.
                        string selectedCostCentre = cflEvent.SelectedObjects.GetValue("Code", 0);
                        form.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, selectedCostCentre);

                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        break;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
        }
    }
}
