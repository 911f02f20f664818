/*
 * Sets up this form by giving each of four folder items its own pane number, 1 to 4, so that
 * selecting a folder shows the controls placed on that pane. The layout changes run inside a
 * freeze that the finally block always lifts, even when an item lookup throws.
 */
using System;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ActualYieldFormula
{
    [LoadForm("DORBEFEN_ACTYFrm", @"UI/Forms/Custom/ActualYieldFormula/ActualYieldFormulaForm.xml", new string[] { "DORBEFEN_ACTYFrm" },  RequiredLicenceType.EquipmentCalendar)]
    public class ActualYieldFormulaForm : AbstractFormInitializer
    {
        public ActualYieldFormulaForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                var items = form.Items;
                var yfItem = items.Item("YF");
                var iyfItem = items.Item("IYF");
                var cyfItem = items.Item("CYF");
                var syfItem = items.Item("SYF");

                (yfItem.Specific as SAPbouiCOM.Folder).Pane = 1;
                (iyfItem.Specific as SAPbouiCOM.Folder).Pane = 2;
                (cyfItem.Specific as SAPbouiCOM.Folder).Pane = 3;
                (syfItem.Specific as SAPbouiCOM.Folder).Pane = 4;


                // Releases the four item wrappers and the Items collection once the panes are set.
                Memory.ReleaseComObject(yfItem, iyfItem, cyfItem, syfItem, items);

            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
