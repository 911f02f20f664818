/*
 * Builds the resource costing overhead costs form when it opens. InitializeForm freezes the form
 * and has UDFInitializator add user fields from a freshly created resource costing document. A
 * finally block then makes the form visible and unfreezes it, whether or not that step failed.
 * GetScalingData lists three controls by item id for resizing. The nested classes are empty
 * groupings.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.FPSelection;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml",
        new[] { "RCTOvrCst" }, RequiredLicenceType.CostingAdvanced, RequiredLicenceType.Basic)]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redraws during field setup; it must be matched by the
                // Freeze(false) call in the finally block.
                form.Freeze(true);
                // The form goes in by ref, so the finally block works on any form object the
                // initializer puts back.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.ResourceCosting) as IResourceCosting, ref form);            
            }
            catch (System.Exception ex)
            {
                // The exception is shown and recorded but not propagated, so initialization ends
                // normally.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, ex: ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public override System.Collections.Generic.List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            // "DataMtx" is the only entry built with two true flags; the controls "1" and "2" are
            // each given a single false.
            return new System.Collections.Generic.List<CylaLia.Core.UI.Resizing.Control>(1)
            {
                new CylaLia.Core.UI.Resizing.Control("1", false),
                new CylaLia.Core.UI.Resizing.Control("2", false),
                new CylaLia.Core.UI.Resizing.Control("DataMtx", true,true),
            };
        }

        internal class Controls
        {
            internal class Data
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Data
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }
    }
}
