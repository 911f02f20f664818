/*
 * Prepares the actual yield formula form by tying each of its four folder tabs to its own pane, so
 * that selecting a tab shows only that pane's controls. The form is frozen while the panes are
 * assigned, and the COM wrappers it fetched are released afterwards.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events.SystemForms;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UDTProviders;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Interfaces;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ActualYieldFormula
{
    [LoadForm("UI/Forms/Custom/ActualYieldFormula/ActualYieldFormulaForm.xml", new string[] { "DORBEFEN_ACTYFrm" }, RequiredLicenceType.Costing, RequiredLicenceType.PlanningMaterials)]
    public partial class ActualYieldFormulaForm : AbstractFormInitializer
    {
        public ActualYieldFormulaForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Freezing stops the form from redrawing while several items change. The finally block
            // unfreezes it even if a lookup or cast throws.
            form.Freeze(true);

            try
            {
                // The four folder items are found by the IDs that Val returns for the FormColumns
                // values, then cast to Folder so their Pane can be set.
                var _items = form.Items;
                var ypItem = _items.Item(Val(FormColumns.YieldFormula));
                var iypItem = _items.Item(Val(FormColumns.IndirectYieldFormula));
                var cypItem = _items.Item(Val(FormColumns.CoProductYieldFormula));
                var sypItem = _items.Item(Val(FormColumns.ScrapYieldFormula));

                ((SAPbouiCOM.Folder)ypItem.Specific).Pane = (int)Pane.Yield;
                ((SAPbouiCOM.Folder)iypItem.Specific).Pane = (int)Pane.IndirectYield;
                ((SAPbouiCOM.Folder)cypItem.Specific).Pane = (int)Pane.CoProductYield;
                ((SAPbouiCOM.Folder)sypItem.Specific).Pane = (int)Pane.Scrap;

                // The item wrappers and the Items collection are released explicitly. This runs
                // only when no exception was thrown.
                Memory.ReleaseComObject(ypItem, iypItem, cypItem, sypItem, _items);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
