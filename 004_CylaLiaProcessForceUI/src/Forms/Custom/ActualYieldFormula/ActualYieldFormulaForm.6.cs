/*
 * Sets up the actual yield formula form by assigning panes 1 to 4 to its four folder tabs while
 * the form is frozen. The form is unfrozen in a finally block, so it is released even if an item
 * lookup fails.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System;
using SAP = SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.Tools;
using CylaLia.Core.FormHelpers;
using CylaLia.Core.Helpers;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ActualYieldFormula
{
    /// <summary>
    /// The form is loaded from the XML layout for type DORBEFEN_ACTYFrm and needs the Enterprise
    /// licence.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ActualYieldFormula/ActualYieldFormulaForm.xml",
            new[] { "DORBEFEN_ACTYFrm" }, RequiredLicenceType.Enterprise, RequiredLicenceType.UserDefined)]
    public class ActualYieldFormulaForm
        : AbstractFormInitializer
    {
        public ActualYieldFormulaForm(SAP.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAP.Form form)
        {
            form.Freeze(true);
            try
            {
                var items = form.Items;
                SAP.Item yieldFormula = items.Item("YF");
                SAP.Item inputYieldFormula = items.Item("IYF");
                SAP.Item cycleYieldFormula = items.Item("CYF");
                SAP.Item stepYieldFormula = items.Item("SYF");

                (yieldFormula.Specific as SAP.Folder).Pane = 1;
                (inputYieldFormula.Specific as SAP.Folder).Pane = 2;
                (cycleYieldFormula.Specific as SAP.Folder).Pane = 3;
                (stepYieldFormula.Specific as SAP.Folder).Pane = 4;

                // This release runs only when all lookups succeed, because a failing lookup skips
                // straight to the finally block.
                Memory.ReleaseComObject(yieldFormula, inputYieldFormula, cycleYieldFormula, stepYieldFormula, items);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
