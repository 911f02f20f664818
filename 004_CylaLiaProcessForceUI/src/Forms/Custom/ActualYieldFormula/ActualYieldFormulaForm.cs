/*
 * Builds a form from an XML layout under the licence types given in its attribute, and at
 * initialization ties the four folder tabs YF, IYF, CYF and SYF to panes 1 through 4, so choosing
 * a tab shows only its own pane.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ActualYieldFormula
{
    [LoadForm("DORBEFEN_ACTYFrm", "UI/Forms/Custom/ActualYieldFormula/ActualYieldFormulaForm.xml", new string[] { "DORBEFEN_ACTYFrm" }, RequiredLicenceType.Standard, RequiredLicenceType.ProdCap)]
    public class ActualYieldFormulaForm : AbstractFormInitializer
    {
        public ActualYieldFormulaForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Redrawing is suspended while the panes are set; the finally block unfreezes the form
            // even if a lookup or cast throws.
            form.Freeze(true);
            try
            {
                Items items = form.Items;
                // Each lookup expects the item ID to exist in the XML layout.
                Item YFItem = items.Item("YF");
                Item IYFItem = items.Item("IYF");
                Item CYFItem = items.Item("CYF");
                Item SYFItem = items.Item("SYF");
                (YFItem.Specific as Folder).Pane = 1;
                (IYFItem.Specific as Folder).Pane = 2;
                (CYFItem.Specific as Folder).Pane = 3;
                (SYFItem.Specific as Folder).Pane = 4;
                // The wrappers are passed to the release helper after their last use and before
                // the form unfreezes.
                Memory.ReleaseComObject(YFItem, IYFItem, CYFItem, SYFItem, items);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
