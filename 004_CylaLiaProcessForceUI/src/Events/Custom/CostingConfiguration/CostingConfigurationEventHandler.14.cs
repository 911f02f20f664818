/*
 * Copies the code picked in the CFL_OCCT choose-from-list into field U_CCtCode of the @CT_PC_OCCF
 * data source on CT_PC_OCCF forms. A form that is in OK mode is then marked as changed, so the new
 * value can be saved.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAP = SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    [EnableEvent("CT_PC_OCCF")]
    class CostingConfigurationEventHandler : ApplicationItemEvent
    {

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var evnt = itemEvent.CFL_Event;

            // A null selection returns at once, before the form is frozen, and leaves the form as
            // it is.
            if (evnt.SelectedObjects == null)
                return;

            var f = itemEvent.CurrentForm;
            try
            {
                // The form stays frozen while the value changes. The finally block unfreezes it
                // even if setting the value throws.
                f.Freeze(true);
                switch (evnt.ChooseFromListUID)
                {
                    case "CFL_OCCT":

                        // Only the Code of the first selected object (index 0) is taken. Any other
                        // choose-from-list UID falls through the switch and changes nothing.
                        string costCategoryCode = evnt.SelectedObjects.GetValue("Code", 0);
                        f.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, costCategoryCode);

                        // Add and update modes are left as they are; only OK mode is moved to
                        // update mode.
                        if (f.Mode == SAP.BoFormMode.fm_OK_MODE)
                        {
                            f.Mode = SAP.BoFormMode.fm_UPDATE_MODE;
                        }
                        break;
                }


            }
            finally
            {
                f.Freeze(false);
            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
        }
    }

}
