/*
 * Prepares the item costing overhead costs form. InitializeForm freezes the form, adds user fields
 * taken from a new item costing document, then shows and unfreezes the form even if adding the
 * fields throws. GetScalingData gives the resizing code three controls, each named by its item id.
 * The nested classes only group names and declare no members.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.FPSelection;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml",
        new[] { "ITCOvrCst" }, RequiredLicenceType.CostingAdvanced, RequiredLicenceType.Basic)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first stops the form from redrawing while fields are added; the finally
                // block lifts the freeze on every path.
                form.Freeze(true);
                // Because of ref, whatever form the initializer leaves in the variable is the one
                // shown and unfrozen below.
                UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument("",ObjectTypes.ItemCosting) as IItemCosting, ref form);
            }
            catch (System.Exception ex)
            {
                // Errors are logged and displayed but swallowed, so the form still opens.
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
            // Only "DataMtx" gets the three-argument constructor with both flags true, while "1"
            // and "2" each get a single false.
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
