/*
 * Shows the timing results of a cost roll-up run on a summary form. InitializeForm only freezes
 * the form and then reveals it. The figures are filled in later, when a caller passes a
 * Performance object and a memory string to the static SetData method. SetData writes each value
 * into a static text label whose item ID comes from the nested Controls constants. Every label
 * except the memory one gets " ms" appended, and the memory text is shown exactly as passed.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using CylaLia.ProcessForce.UI.Forms.Costing.ResourcesCostsSplit;
using CylaLia.ProcessForce.UI.Forms.Costing.RollUp.CostRollUpSummary;
using CylaLia.ProcessForce.UI.Forms.Costing.RollUp.CostRollUpSummary.Enums;
using CylaLia.Core.Collections.Extensions;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostRollUpSummary
{
    /// <summary>
    /// Links this initializer to its XML form layout and the DORBEFEN_CostRollUpSummary form type,
    /// and requires a DynamicCosting licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/CostRollUpSummary/DORBEFEN_CostRollUpSummaryForm.xml", new string[] { "DORBEFEN_CostRollUpSummary" }, RequiredLicenceType.DynamicCosting)]
    internal class CostRollUpSummaryForm : AbstractFormInitializer
    {
        /// <summary>
        /// Creates new instance of Form
        /// </summary>
        /// <param name="application">SAP Application instance</param>
        public CostRollUpSummaryForm(Application application) : base(application) { }

        #region Base

        // Freezes the form and reports any exception through the shared handler. The finally block
        // always makes the form visible and unfreezes it, so a failure still leaves a redrawn
        // window.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);


            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false); ;
            }
        }

        #endregion

        #region Methods
        // Static, so it can fill an already open form without an instance of this class. It builds
        // a map from label ID to value, then writes every caption in one frozen pass. For example,
        // a CalculationTime of 125 is shown as "125 ms", while a totalMemory of "48 MB" is shown
        // unchanged.
        public static void SetData(Form form, Performance performance, string totalMemory)
        {
            // Values are typed as dynamic because the map mixes the Performance time properties
            // with the totalMemory string. Keys are label item IDs, so each of the eighteen labels
            // is written once.
            Dictionary<string, dynamic> labelsAndFormaters = new Dictionary<string, dynamic>(1)
            {
                { Controls.BldStrRLbl, performance.ItemsInitializationTime },
                { Controls.LdCsDtRLbl, performance.CostDetailsInitializationTime },
                { Controls.LdRdCsRLbl, performance.RolledCostsInitializationTime },
                { Controls.LdRwMtRLbl, performance.RawMaterialsInitializationTime },
                { Controls.LdCprRLbl, performance.CoproductsInitializationTime },
                { Controls.LdScrRLbl, performance.ScrapsInitializationTime },
                { Controls.LdCpCsRLbl, performance.CoproductsCostingInitializationTime },
                { Controls.LdScCsRLbl, performance.ScrapsCostingInitializationTime },
                { Controls.LdRtgRLbl, performance.RoutingsInitializationTime },
                { Controls.LdOprRLbl, performance.OperationsInitializationTime },
                { Controls.LdRscRLbl, performance.ResourcesInitializationTime },
                { Controls.LdRsDtRLbl, performance.ResourceDetailsInitializationTime },
                { Controls.LdRsCsRLbl, performance.ResourceDetailsCostsInitializationTime },
                { Controls.CalcRLbl, performance.CalculationTime },
                { Controls.PrepRLbl, performance.DataPreparingTime },
                { Controls.SaveRLbl, performance.DataSavingTime },
                { Controls.TotalRLbl, performance.TotalTime },
                { Controls.TotMemRLbl, totalMemory }
            };
            Items items = form.Items;
            try
            {
                // Freezing before the loop lets all eighteen captions repaint once rather than
                // label by label.
                form.Freeze(true);
                foreach (string controlId in labelsAndFormaters.Keys)
                {
                    Item item = items.Item(controlId);
                    // The as cast yields null if the item is not a static text, and the caption
                    // writes below assume that every listed ID is one.
                    StaticText staticText = item.Specific as StaticText;
                    try
                    {
                        // Only the memory label takes its value as finished text; every timing
                        // entry goes through the string.Format branch to gain the " ms" unit.
                        if (controlId == Controls.TotMemRLbl)
                        {
                            staticText.Caption = labelsAndFormaters[controlId];
                        }
                        else
                        {
                            staticText.Caption = string.Format("{0} {1}", labelsAndFormaters[controlId], "ms");
                        }
                    }
                    finally
                    {
                        // The label and its item are released in the inner finally on each pass,
                        // so COM references do not build up as the loop continues.
                        Memory.ReleaseComObject(staticText);
                        Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                // Items is released and the form unfrozen even when a caption write throws partway
                // through the loop.
                Memory.ReleaseComObject(items);
                form.Freeze(false);
            }
        }
        #endregion
        #region Classes

        // Item IDs of the result labels in the form XML. SetData uses them both as dictionary keys
        // and as lookup IDs, and TotMemRLbl also selects the branch that adds no unit.
        internal class Controls
        {
            public const string BldStrRLbl = "BldStrRLbl";
            public const string LdCsDtRLbl = "LdCsDtRLbl";
            public const string LdRdCsRLbl = "LdRdCsRLbl";
            public const string LdRwMtRLbl = "LdRwMtRLbl";
            public const string LdCprRLbl = "LdCprRLbl";
            public const string LdScrRLbl = "LdScrRLbl";
            public const string LdCpCsRLbl = "LdCpCsRLbl";
            public const string LdScCsRLbl = "LdScCsRLbl";
            public const string LdRtgRLbl = "LdRtgRLbl";
            public const string LdOprRLbl = "LdOprRLbl";
            public const string LdRscRLbl = "LdRscRLbl";
            public const string LdRsDtRLbl = "LdRsDtRLbl";
            public const string LdRsCsRLbl = "LdRsCsRLbl";
            public const string CalcRLbl = "CalcRLbl";
            public const string PrepRLbl = "PrepRLbl";
            public const string SaveRLbl = "SaveRLbl";
            public const string TotalRLbl = "TotalRLbl";
            public const string TotMemRLbl = "TotMemRLbl";

            public Controls() { }
        }
        #endregion
    }
}
