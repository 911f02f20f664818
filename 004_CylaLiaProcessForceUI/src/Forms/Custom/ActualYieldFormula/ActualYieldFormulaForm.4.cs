/*
 * Prepares the custom actual-yield form by giving each of its four tab items its own pane number,
 * so switching tabs shows a separate set of controls. The attribute names the form's XML layout
 * and its required licence types. All changes happen while the form is frozen, so it redraws once.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.ProcessForce.API.Core.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ActualYieldFormula
{
    [LoadForm(FormPosition: "DORBEFEN_ACTYFrm", XmlFile: "UI/Forms/Custom/ActualYieldFormula/ActualYieldFormulaForm.xml", Position_Object: new[] {"DORBEFEN_ACTYFrm"}, LicenceType: RequiredLicenceType.LicenseAllWithEngineering, LicenceTypeB1: RequiredLicenceType.RDTProfessional)]
    public class ActualYieldFormulaForm : AbstractFormInitializer
    {
        public ActualYieldFormulaForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // The finally block unfreezes the form even if an item lookup or cast throws.
            form.Freeze(true);
            try
            {
                var formItems = form.Items;
                // The four folders get panes 1 to 4 in order; each pane number must match the pane
                // of the controls laid out for that tab.
                var yfItem = formItems.Item("YF");
                var ifItem = formItems.Item("IYF");
                var cfItem = formItems.Item("CYF");
                var sfItem=  formItems.Item("SYF");
                (yfItem.Specific as SAPbouiCOM.Folder).Pane = 1;
                (ifItem.Specific as SAPbouiCOM.Folder).Pane = 2;
                (cfItem.Specific as SAPbouiCOM.Folder).Pane = 3;
                (sfItem.Specific as SAPbouiCOM.Folder).Pane = 4;
                // Runs only when every lookup succeeded; an exception skips this release.
                Memory.ReleaseComObject(yfItem,ifItem,cfItem,sfItem,formItems);
            }
            finally { form.Freeze(false); }
        }
    }
}
