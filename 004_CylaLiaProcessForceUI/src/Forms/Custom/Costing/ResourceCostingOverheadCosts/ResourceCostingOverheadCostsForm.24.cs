/*
 * Opens the resource costing overhead costs form and sets up its resizing in the same way as the
 * item costing overhead form. It requires the Costing licence. InitializeForm only freezes the
 * form, shows and registers any exception, and always makes the form visible and unfrozen in its
 * finally. GetScalingData registers the two standard buttons and the data matrix with the resizing
 * framework. The nested partial classes hold the matrix ID and otherwise only constructors.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Costing.Enums;
using CylaLia.ProcessForce.UI.Forms.Costing.RollUp;
using CylaLia.ProcessForce.API.Costing;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.RollUp;
using CylaLia.ProcessForce.UI.Forms.Costing.Rollup.ItemCostingRollupSummary;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Links this initializer to its XML layout and the RCTOvrCst form type, and requires a Costing
    /// licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, RequiredLicenceType.Costing)]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        /// <summary>
        /// Creates new instance of Form
        /// </summary>
        /// <param name="application">SAP Application instance</param>
        public ResourceCostingOverheadCostsForm(Application application) : base(application) { }

        #region Base

        // Whether or not the freeze step throws, the finally leaves the form visible and unfrozen.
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
                form.Freeze(false);
            }
        }

        #endregion

        // Builds a fresh list each time it is called. Items "1" and "2", the standard SAP Business
        // One button IDs, are registered with one false flag, while DataMtx gets two true flags
        // and so is the one control treated differently.
        public override List<Control> GetScalingData()
        {
            List<Control> ctrls = new List<Control>() {
                new Control("1", false),
                new Control("2", false),
                new Control(Controls.Data.DataMtx, true, true),
            };
            return ctrls;
        }

        #region Classes

        internal partial class Controls
        {
            public Controls() { }
        }

        internal partial class DataSources
        {
            public DataSources() { }
        }

        internal partial class Controls
        {
            internal partial class Data
            {
                /// <summary>
                /// ID of the matrix that GetScalingData registers. It holds the same value as the
                /// item costing form's constant but belongs to this form's own nested class.
                /// </summary>
                public const string DataMtx = "DataMtx";

                public Data() { }
            }
        }

        internal partial class DataSources
        {
            internal partial class DataTables
            {
                public DataTables() { }
            }
            internal partial class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal partial class Controls
        {
            internal partial class Data
            {
                internal class Columns
                {
                    public Columns() { }
                }
            }
        }

        internal partial class DataSources
        {
            internal partial class DataTables
            {
                internal partial class Data
                {
                    public Data() { }
                }
            }
            internal partial class UserDataSources
            {
                internal class Header
                {
                    public Header() { }
                }
            }
            internal partial class DataTables
            {
                internal partial class Data
                {
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
            }
        }
        #endregion
    }
}
