/*
 * Reacts to choose-from-list selections on forms of type CT_PC_OCCF, and HandleEvent admits only
 * that form type. After a pick from the list CFL_OCCT, the chosen Code is written into U_CCtCode
 * on row 0 of the form's @CT_PC_OCCF data source.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    [EnableEvent("CT_PC_OCCF")]
    class CostingConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListEvent = itemEvent.CFL_Event;
                // With nothing selected, the method returns before the form is frozen, so the form
                // stays as it was.
                if (chooseFromListEvent.SelectedObjects == null) return;

                var oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_OCCT")
                    {
                        // Only the first selected row, at index 0, is read.
                        var code = (string)chooseFromListEvent.SelectedObjects.GetValue("Code", 0);
                        oForm.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, code);
                        // Moving from OK to update mode marks the new value as unsaved. Other
                        // modes, such as add, are left unchanged.
                        if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    // Runs even when reading or setting the value throws, so the form is not left
                    // frozen.
                    oForm.Freeze(false);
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
                return itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
