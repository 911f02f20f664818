/*
 * Sets up the actual yield formula form when it loads by binding each of its four folder items to
 * its own pane number, 1 to 4, so choosing a folder shows only the controls assigned to that pane.
 * The form stays frozen while the panes are set and is unfrozen in a finally block, so an
 * exception still leaves it unfrozen.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ActualYieldFormula
{
    [LoadForm("DORBEFEN_ACTYFrm", "UI/Forms/Custom/ActualYieldFormula/ActualYieldFormulaForm.xml", new[] { "DORBEFEN_ACTYFrm" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Base)]
    public class ActualYieldFormulaForm : AbstractFormInitializer
    {
        public ActualYieldFormulaForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing between the four pane changes.
                form.Freeze(true);

                try
                {
                    var items = form.Items;
                    // These item IDs have to match the ones defined in the loaded form XML.
                    var YF = items.Item("YF");//yield formula
                    var IYF = items.Item("IYF");//Issue yield formula
                    var CYF = items.Item("CYF");//Completion yield formula
                    var SYF = items.Item("SYF");//Scrap yield formula
                    (YF.Specific as Folder).Pane = 1;
                    (IYF.Specific as Folder).Pane = 2;
                    (CYF.Specific as Folder).Pane = 3;
                    (SYF.Specific as Folder).Pane = 4;
                    Memory.ReleaseComObject(YF, IYF, CYF, SYF, items);
                }

                finally
                {
                    form.Freeze(false);
                }                
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
