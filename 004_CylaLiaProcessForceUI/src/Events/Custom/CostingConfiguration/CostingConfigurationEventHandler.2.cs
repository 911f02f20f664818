/*
 * Copies the Code picked in the CFL_OCCT choose-from-list into U_CCtCode of the form's @CT_PC_OCCF
 * data source, for forms whose FormTypeEx is CT_PC_OCCF. The form is frozen while the value is
 * written and unfrozen in a finally block. A form in OK mode is switched to update mode so the new
 * value counts as an edit.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    [EnableEvent("CT_PC_OCCF")]
    internal class CostingConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent click_CFL_Event = itemEvent.CFL_Event;
                // With no selection, for example when the list is closed without a choice, the
                // form is left untouched.
                if (click_CFL_Event.SelectedObjects != null)
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing holds back redraws during the write, and the finally block
                        // unfreezes even if the write throws.
                        form.Freeze(true);
                        if (click_CFL_Event.ChooseFromListUID == "CFL_OCCT")
                        {
                            // Only the first selected row (index 0) is read, even if several were
                            // chosen.
                            string itemSelected = click_CFL_Event.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, itemSelected);
                            // Add, find and update modes are left as they are; only OK mode needs
                            // switching before the change can be saved.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Uses the same type string as the EnableEvent attribute, so events from other
                // forms are not handled here.
                bool f = itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
                return f;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
