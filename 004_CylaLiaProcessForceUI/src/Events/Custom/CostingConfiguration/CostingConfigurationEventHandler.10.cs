/*
 * After a choose-from-list pick on the CT_PC_OCCF form, writes the chosen Code into the U_CCtCode
 * field of the @CT_PC_OCCF data source, freezing the form while it does so. Only the CFL_OCCT list
 * is handled.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using SAPbouiCOM;

    using System;

    [EnableEvent("CT_PC_OCCF")]
    internal class CostingConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = ((IChooseFromListEvent)itemEvent.CFL_Event);
            // A null selection means no row was picked, so this returns before freezing and leaves
            // the form untouched.
            if (cfl.SelectedObjects == null)
                return;

            var form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);
                switch (cfl.ChooseFromListUID)
                {
                    case "CFL_OCCT":
                        {
                            string code = cfl.SelectedObjects.GetValue("Code", 0);
                            form.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, code);
                            // Only OK mode becomes update mode; any other mode, such as add, is
                            // kept.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen if reading the
                // selection or setting the value throws.
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
    }
}
