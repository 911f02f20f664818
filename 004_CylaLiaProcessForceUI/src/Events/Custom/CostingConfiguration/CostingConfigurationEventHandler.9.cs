/*
 * Writes the code picked in the CFL_OCCT choose-from-list into the U_CCtCode field of the
 * @CT_PC_OCCF data source, and marks the form as changed. HandleEvent claims events by the form
 * type CT_PC_OCCF. The form is frozen while the value is written and unfrozen in a finally block,
 * so it redraws again even if the write throws.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Abstraction;
using CylaLia.ProcessForce.UI.Forms.Custom.CostingConfiguration;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    [EnableEvent("CT_PC_OCCF")]
    class CostingConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent chooseEvent = itemEvent.CFL_Event;
                // SelectedObjects is null when the list closes with nothing chosen, and then the
                // form is left untouched.
                if (chooseEvent.SelectedObjects != null)
                {
                    Form form = itemEvent.CurrentForm;

                    try
                    {
                        form.Freeze(true);

                        switch (chooseEvent.ChooseFromListUID)
                        {
                            case "CFL_OCCT":
                                // Only the first selected row is read, even if several were
                                // picked.
                                string code = chooseEvent.SelectedObjects.GetValue("Code", 0);
                                form.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, code);
                                // OK mode becomes update mode so the change can be saved; add and
                                // find modes are left as they are.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;

                            default:
                                break;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);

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
            try
            {
                return itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
