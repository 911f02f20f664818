/*
 * Copies the Code picked in the CFL_OCCT choose-from-list into U_CCtCode of the form's @CT_PC_OCCF
 * data source. If the form is in OK mode, it switches to update mode so the change counts as an
 * edit. HandleEvent returns true only for CT_PC_OCCF forms.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    [EnableEvent("CT_PC_OCCF")]
    class CostingConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // A null SelectedObjects means nothing was picked, so the form is left untouched.
            if (cflEvent.SelectedObjects != null)
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_OCCT":
                            // Only the first selected row (index 0) is read, so any further
                            // selections are ignored.
                            string code = cflEvent.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, code);
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                    }
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen if a data source
                    // call throws.
                    form.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var ok = itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
            return ok;
        }
    }
}
