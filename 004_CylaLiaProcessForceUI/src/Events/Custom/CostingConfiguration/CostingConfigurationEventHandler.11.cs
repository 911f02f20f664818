/*
 * Handles item events for forms of type CT_PC_OCCF: after a choose-from-list selection through the
 * list CFL_OCCT, the chosen Code is written into the form's U_CCtCode field and the form is marked
 * as changed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    [EnableEvent("CT_PC_OCCF")]
    class CostingConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent choose_From_ListEvent = itemEvent.CFL_Event;
            // When the list closes without a selection, nothing happens and the data source is
            // left untouched.
            if (choose_From_ListEvent.SelectedObjects != null)
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the field changes, and the finally block
                    // unfreezes the form even if reading or setting the value throws.
                    form.Freeze(true);
                    switch (choose_From_ListEvent.ChooseFromListUID)
                    {
                        case "CFL_OCCT":
                            // Only the first selected row (index 0) is used, even when several
                            // rows were chosen.
                            string CostingCode = choose_From_ListEvent.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, CostingCode);
                            // Moving from OK mode to update mode marks the record as changed; add
                            // or find modes are left as they are.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;

                    }
                }
                finally { form.Freeze(false); }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
        }
    }
}
