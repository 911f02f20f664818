/*
 * Opens the resource costing overhead costs form, whose form id, XML layout and licence
 * requirements are given as LoadForm attribute arguments. InitializeForm only freezes the form,
 * then makes it visible and unfreezes it in finally, reporting any exception instead of rethrowing
 * it. GetScalingData returns resizing entries for the controls "1" and "2" and the matrix
 * "DataMtx". The nested Controls and DataSources classes are empty containers.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new[] { "RCTOvrCst" }, RequiredLicenceType.Costing, RequiredLicenceType.Standard)]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze is the only call in the try block. Showing and unfreezing sit in finally
                // so they run whether or not it throws.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Returns three resizing entries. The matrix "DataMtx" gets two true flags, while "1" and
        // "2" each get one false flag.
        public override List<Control> GetScalingData()
        {
            // The initial capacity of 1 is only a hint, and the list expands to three entries.
            var controls = new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx",true,true)
            };
            return controls;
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
                    internal class Columns { }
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
