/*
 * Fills a cost roll-up summary form with timing figures and a memory total taken from a
 * Performance object. InitializeForm only freezes, shows and unfreezes the form. SetData is
 * static, so it can be called without an instance, and it is where the captions get their values:
 * each label is looked up on the form by its item ID. Both methods report any exception through
 * ExceptionHandler instead of letting it propagate to the caller.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using RequiredLicenceType = CylaLia.Core.License.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostRollUpSummary
{
    [LoadForm("DORBEFEN_CostRollUpSummary", "UI/Forms/Custom/Costing/CostRollUpSummary/DORBEFEN_CostRollUpSummaryForm.xml", new[] { "DORBEFEN_CostRollUpSummary" }, RequiredLicenceType.ProcessForceCostOnProductionOrder, RequiredLicenceType.ProcessForceFinancialsModule)]
    class CostRollUpSummaryForm : AbstractFormInitializer
    {
        public CostRollUpSummaryForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Showing and unfreezing sit in finally, so the form is displayed and redraws even
                // when freezing threw.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Maps each label item ID to its value, then writes every value into that item's
        // StaticText caption while the form is frozen. If a lookup or caption write fails, the
        // loop stops there, any labels already set keep their new text, and the outer catch
        // reports the exception.
        public static void SetData(Form form, Performance performance, string totalMemory)
        {

            try
            {
                // totalMemory arrives already formatted as a string, and it is the one entry shown
                // without a unit.
                var propsVsValues = new Dictionary<string, dynamic>(1)
                {
                    {"BldStrRLbl", performance.ItemsInitializationTime},
                    {"LdCsDtRLbl",performance.CostDetailsInitializationTime},
                    {"LdRdCsRLbl",performance.RolledCostsInitializationTime},
                    {"LdRwMtRLbl",performance.RawMaterialsInitializationTime},
                    {"LdCprRLbl",performance.CoproductsInitializationTime},
                    {"LdScrRLbl",performance.ScrapsInitializationTime},
                    {"LdCpCsRLbl",performance.CoproductsCostingInitializationTime},
                    {"LdScCsRLbl",performance.ScrapsCostingInitializationTime},
                    {"LdRtgRLbl",performance.RoutingsInitializationTime},
                    {"LdOprRLbl",performance.OperationsInitializationTime},
                    {"LdRscRLbl",performance.ResourcesInitializationTime},
                    {"LdRsDtRLbl",performance.ResourceDetailsInitializationTime},
                    {"LdRsCsRLbl",performance.ResourceDetailsCostsInitializationTime},
                    {"CalcRLbl",performance.CalculationTime},
                    {"PrepRLbl",performance.DataPreparingTime},
                    {"SaveRLbl",performance.DataSavingTime},
                    { "TotalRLbl", performance.TotalTime},
                    { "TotMemRLbl", totalMemory},
                };

                Items items = form.Items;
                // The inner try/finally releases the Items collection and unfreezes the form even
                // when a caption write fails, and the exception still reaches the outer catch
                // afterwards.
                try
                {
                    form.Freeze(true);
                    foreach (string lbl in propsVsValues.Keys)
                    {
                        Item item = items.Item(lbl);
                        StaticText txt = item.Specific as StaticText;
                        try
                        {
                            // Every other value gets a millisecond suffix: an
                            // ItemsInitializationTime of 120 becomes the caption "120 ms", while
                            // the memory text is copied unchanged.
                            if (lbl == "TotMemRLbl")
                            {
                                txt.Caption = propsVsValues[lbl];
                            }
                            else
                                txt.Caption = string.Format("{0} {1}", propsVsValues[lbl], "ms");
                        }
                        finally
                        {
                            // The wrappers for each label are released in every iteration, inside
                            // finally, so they are freed even when setting the caption throws.
                            txt.ReleaseComObject();
                            item.ReleaseComObject();
                        }
                    }
                }
                finally
                {
                    items.ReleaseComObject();
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        internal class Controls
        {
        }
    }
}
