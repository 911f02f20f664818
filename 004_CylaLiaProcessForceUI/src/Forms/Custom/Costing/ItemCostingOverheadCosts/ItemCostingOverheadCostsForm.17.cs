/*
 * Prepares the item costing overhead costs form. InitializeForm only freezes the form, then makes
 * it visible and unfreezes it in a finally block. Any error in between is registered and shown
 * instead of thrown. GetScalingData lists three controls for the resizing support: two named by id
 * and the data matrix.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, RequiredLicenceType.Costing, RequiredLicenceType.Standard)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze(true) is undone by Freeze(false) in finally, so the form is unfrozen even
                // when freezing throws.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Each call returns a new list. DataMtx is the only entry built with true and with a third
        // argument, which sets it apart from the two controls passed false.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true),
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
