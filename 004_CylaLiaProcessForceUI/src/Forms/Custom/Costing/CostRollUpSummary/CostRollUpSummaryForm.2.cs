/*
 * Shows the timings and memory figure of a cost roll-up run on a summary form. InitializeForm only
 * freezes, shows and unfreezes the form. The captions are written later by the static SetData,
 * which a caller passes the opened form, a Performance object and an already formatted memory
 * string. SetData pairs each label item id with one value, then writes every caption in a loop
 * under its own freeze.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostRollUpSummary
{
    [LoadForm(@"UI/Forms/Custom/Costing/CostRollUpSummary/DORBEFEN_CostRollUpSummaryForm.xml", new[] { "DORBEFEN_CostRollUpSummary" }, RequiredLicenceType.Costing, RequiredLicenceType.None)]
    internal class CostRollUpSummaryForm : AbstractFormInitializer
    {
        public CostRollUpSummaryForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Each dictionary key is an item id on the form and must name a static text there. Adding
        // a figure therefore takes one more entry here, with an id the form contains. The form
        // must already be open, since its Items are read directly.
        public static void SetData(SAPbouiCOM.Form form, Performance performance, string totalMemory)
        {
            Dictionary<string, object> configuration = new Dictionary<string, object>(1);

            configuration.Add("BldStrRLbl", performance.ItemsInitializationTime);
            configuration.Add("LdCsDtRLbl", performance.CostDetailsInitializationTime);
            configuration.Add("LdRdCsRLbl", performance.RolledCostsInitializationTime);
            configuration.Add("LdRwMtRLbl", performance.RawMaterialsInitializationTime);
            configuration.Add("LdCprRLbl", performance.CoproductsInitializationTime);
            configuration.Add("LdScrRLbl", performance.ScrapsInitializationTime);
            configuration.Add("LdCpCsRLbl", performance.CoproductsCostingInitializationTime);
            configuration.Add("LdScCsRLbl", performance.ScrapsCostingInitializationTime);
            configuration.Add("LdRtgRLbl", performance.RoutingsInitializationTime);
            configuration.Add("LdOprRLbl", performance.OperationsInitializationTime);
            configuration.Add("LdRscRLbl", performance.ResourcesInitializationTime);
            configuration.Add("LdRsDtRLbl", performance.ResourceDetailsInitializationTime);
            configuration.Add("LdRsCsRLbl", performance.ResourceDetailsCostsInitializationTime);
            configuration.Add("CalcRLbl", performance.CalculationTime);
            configuration.Add("PrepRLbl", performance.DataPreparingTime);
            configuration.Add("SaveRLbl", performance.DataSavingTime);
            configuration.Add("TotalRLbl", performance.TotalTime);

            // The memory value arrives as a string and is shown as given, with no unit appended.
            configuration.Add("TotMemRLbl", totalMemory);


            SAPbouiCOM.Items items = form.Items;

            try
            {
                form.Freeze(true);

                foreach (string item in configuration.Keys)
                {
                    SAPbouiCOM.Item i = items.Item(item);
                    SAPbouiCOM.StaticText text = i.Specific as SAPbouiCOM.StaticText;

                    try
                    {

                        // Only TotMemRLbl is shown unchanged. Every timing gets " ms" appended, so
                        // a CalculationTime of 1250 is shown as "1250 ms".
                        if (item == "TotMemRLbl")
                        {
                            text.Caption = $"{configuration[item]}";
                        }
                        else
                        {
                            text.Caption = $"{string.Format("{0} {1}", configuration[item], "ms")}";
                        }
                    }
                    finally
                    {
                        // The label's wrappers are released in each pass, even when setting the
                        // caption throws. Such an exception still leaves through the outer
                        // finally, which releases items and unfreezes the form before the error
                        // reaches the caller.
                        global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(text);
                        global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(i);

                    }

                }
            }
            finally
            {
                // The form is unfrozen only after every caption has been written, so the labels
                // appear updated together.
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);

                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
