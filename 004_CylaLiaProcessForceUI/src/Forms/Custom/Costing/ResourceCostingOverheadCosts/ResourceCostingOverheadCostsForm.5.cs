/*
 * Prepares the resource costing overhead costs form in the same way as the item costing variant.
 * The attribute supplies its own identifier, XML layout and string array, and the same two licence
 * types. InitializeForm freezes the form, then shows and unfreezes it in a finally block.
 * GetScalingData returns the same three controls. The class has no access modifier, so as a
 * top-level type it is internal by default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, RequiredLicenceType.Any, RequiredLicenceType.Costs)]
    class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application)
            : base(application)
        {
        }

        // Only the freeze sits inside try, so the catch can only report an error thrown by Freeze.
        public override void InitializeForm(Form form)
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
                // The form becomes visible and is unfrozen whether or not the freeze succeeded.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public override List<Control> GetScalingData()
        {
            // The initial capacity of 1 is exceeded by the three entries, and the list grows to
            // fit them. Only DataMtx gets the two true flags.
            var toreturn = new List<Control>(1) { new Control("1"), new Control("2"), new Control("DataMtx", true, true), };
            return toreturn;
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

        // DataSources and its nested classes declare no members; they give the names
        // DataTables.Data.Columns and UserDataSources.Header.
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
