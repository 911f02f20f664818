/*
 * Writes the code picked from the costing template choose-from-list into the costing configuration
 * form's data source. If the form was in OK mode, it switches it to update mode so the change
 * counts as pending. HandleEvent reports whether an event's form type matches that form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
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
                ChooseFromListEvent choice = itemEvent.CFL_Event;
                // SelectedObjects is null when the list is closed without a choice, and then the
                // form is left untouched.
                if (choice.SelectedObjects != null)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while values change. The finally block unfreezes
                        // the form even if setting a value throws.
                        form.Freeze(true);

                        if (choice.ChooseFromListUID.Equals("CFL_OCCT"))
                        {
                            // Only the first selected row, index 0, is read, even when several
                            // rows are selected.
                            string code = choice.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.DBDataSources.Item(CostingConfigurationForm.Tables.CostingConfiguration).SetValue(CostingConfigurationForm.DbDataSourceFields.CostingTemplateCode, 0, code);
                            // Only OK mode is changed, so add and find modes stay as they are.
                            if (form.Mode.Equals(BoFormMode.fm_OK_MODE))
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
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
                return itemEvent.FormTypeEx.Equals(CostingConfigurationForm.FormType);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
