/*
 * Fills the costing configuration form's cost code field from a choose-from-list pick. HandleEvent
 * claims item events whose FormTypeEx equals the form type in EnableEvent. OnChooseFromListAfter
 * reads the Code of the first selected record and writes it to U_CCtCode on row 0 of the form's
 * header data source. It then moves the form from OK to update mode so the new value can be saved.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    [EnableEvent("CT_PC_OCCF")]
    class CostingConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The cast throws InvalidCastException if CFL_Event is not a ChooseFromListEvent,
                // and that exception propagates.
                ChooseFromListEvent cflEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
                // When no objects were selected, the form is left unchanged.
                if (cflEvent.SelectedObjects != null)
                {
                    Form currentForm = itemEvent.CurrentForm;

                    try
                    {
                        // The finally block unfreezes the form even if a later step throws, so the
                        // form is never left frozen.
                        currentForm.Freeze(true);
                        // Other choose-from-list UIDs match no case and change nothing.
                        switch (cflEvent.ChooseFromListUID)
                        {
                            case "CFL_OCCT":
                                // Only row 0 of the selection is read, even if several records
                                // were picked.
                                string code = cflEvent.SelectedObjects.GetValue("Code",0);
                                currentForm.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, code);
                                // Only OK mode is switched; add and update modes are left as they
                                // are.
                                if (currentForm.Mode == BoFormMode.fm_OK_MODE)
                                    currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                        }
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;
           try
            {
                result = itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
            }
            catch (Exception ex)
            {
                throw;
            }
           return result;
        }
    }
}
