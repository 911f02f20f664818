/*
 * Sets up the resource costing overhead costs form in the same way as the item costing form, but
 * binds a different XML layout and identifier. InitializeForm only freezes the form and reports
 * any exception through ExceptionHandler. Its finally block makes the form visible and unfreezes
 * it, so the freeze is undone even on failure. GetScalingData lists controls "1" and "2" and the
 * "DataMtx" control, which alone passes two true flags. The nested Controls and DataSources
 * classes declare no members.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.DataBinding;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Uses the "RCTOvrCst" identifier and requires the Document and Costing licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml",
        new[] {"RCTOvrCst"}, types: new[] {RequiredLicenceType.Document, RequiredLicenceType.Costing})]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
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
                // Runs after success or failure, keeping Freeze(false) paired with the
                // Freeze(true) call.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Builds a fresh list per call. "DataMtx" is the only entry created with the
        // three-argument constructor.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
            {
                new Control("1"),
                new Control("2"),
                new Control("DataMtx", true, true)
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
