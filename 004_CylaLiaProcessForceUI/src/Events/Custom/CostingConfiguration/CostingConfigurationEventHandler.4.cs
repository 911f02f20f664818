/*
 * Writes the Code chosen in the CFL_OCCT choose-from-list into U_CCtCode on row 0 of the
 * @CT_PC_OCCF data source, for CT_PC_OCCF forms only. An unchanged form is then put into update
 * mode so the new value can be saved.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostingConfiguration
{
    using System;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("CT_PC_OCCF")]
    internal class CostingConfigurationEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent choose = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;

            // A list closed without a choice has no selected objects, so nothing is written.
            if (choose.SelectedObjects == null)
                return;

            var form = itemEvent.CurrentForm;
            // The finally unfreezes the form even if SetValue throws, so it never stays frozen.
            try
            {
                form.Freeze(true);

                if (choose.ChooseFromListUID == "CFL_OCCT")
                {
                    var costingCode = (string)choose.SelectedObjects.GetValue("Code", 0);
                    form.DataSources.DBDataSources.Item("@CT_PC_OCCF").SetValue("U_CCtCode", 0, costingCode);

                    // Only OK mode is switched; add and other modes are left as they are.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("CT_PC_OCCF");
        }

    }
}
