/*
 * When a choose-from-list selection comes back on the costing configuration form, the chosen Code
 * is copied into U_CCtCode on row 0 of the @CT_PC_OCCF data source. HandleEvent limits handling to
 * that form type. The form is frozen while the value is written.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using PostSharp.Patterns.Diagnostics;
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
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // If no selection came back, nothing is written and the form is not frozen.
                if (cflEvent.SelectedObjects != null)
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The finally block unfreezes the form even if GetValue or SetValue
                        // throws, so it is never left frozen.
                        form.Freeze(true);
                        // Selections from any other list on this form are frozen and unfrozen but
                        // change nothing.
                        if (cflEvent.ChooseFromListUID == "CFL_OCCT")
                        {
                            // Only the first selected row (index 0) is used, and any further rows
                            // are ignored.
                            string value = cflEvent.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, value);
                            // Switching from OK to Update mode marks the form as changed so the
                            // new code can be saved. Forms in other modes keep their mode.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    return;
                }
            }
            catch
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
            catch
            {
                throw;
            }
        }

    }
}
