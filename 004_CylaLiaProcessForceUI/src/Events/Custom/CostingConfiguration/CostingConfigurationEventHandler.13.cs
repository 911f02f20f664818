/*
 * Writes the code chosen in the "CFL_OCCT" choose-from-list into U_CCtCode on the first row of the
 * form's "@CT_PC_OCCF" data source. It claims only events from forms of type "CT_PC_OCCF". If the
 * form was unchanged (OK mode), it is switched to update mode so the new value can be saved.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.General.Database;
using CylaLia.ProcessForce.Data;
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
                var cfl_Event = itemEvent.CFL_Event;
                // When nothing is selected, the form is left untouched.
                if (cfl_Event.SelectedObjects != null )
                {
                    var oForm = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen so the value change and mode switch repaint once; the
                        // finally block unfreezes it even if a step throws.
                        oForm.Freeze(true);

                        // Choose-from-list IDs other than "CFL_OCCT" fall through and change
                        // nothing.
                        switch (cfl_Event.ChooseFromListUID)
                        {
                            case ("CFL_OCCT"):
                                // Only the first selected row is read, so extra selections are
                                // ignored.
                                string CCTCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                                oForm.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, CCTCode);
                                // Forms in add or update mode keep their mode.
                                if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                {
                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                        }
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }

             
                }
            }
            catch (Exception e)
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
            catch (System.Exception e) 
            { throw; }

        }

    }
}
