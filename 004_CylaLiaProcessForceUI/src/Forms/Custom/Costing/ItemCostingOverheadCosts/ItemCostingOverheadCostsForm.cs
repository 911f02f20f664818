/*
 * Prepares the item costing overhead costs form once it is loaded. The form is frozen during
 * setup, then shown and unfrozen whether or not setup failed. The file also names the items the
 * resizing logic handles, and declares nested classes under Controls and DataSources that hold
 * only constructors.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Resources;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    /// <summary>
    /// Binds this initializer to form type "DORBEFEN_ITCOverCst", its XML layout and the "ITCOvrCst"
    /// menu entry, and limits opening to the Professional or Base licence level.
    /// </summary>
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, RequiredLicenceType.Professional, RequiredLicenceType.Base)]
    class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application) : base(application) { }
        // The try block holds only the freeze. If that call throws, the error is registered and
        // displayed, and the finally block still makes the form visible and releases the freeze,
        // so a failed setup does not leave the form hidden.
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
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // Builds a new list on each call, naming items "1", "2" and "DataMtx" by ID. The first two
        // get one false flag and the matrix gets two true flags; Control's constructor decides
        // what those flags mean.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true)
            };
        }
        internal class Controls
        {
            public Controls() { }
            internal class Data
            {
                public Data() { }
                internal class Columns
                {
                    public Columns() { }

                }
            }

        }
        // Each nested level here has only a parameterless constructor, as in Controls.
        internal class DataSources
        {
            public DataSources() { }
            internal class DataTables
            {
                public DataTables() { }
                internal class Data
                {
                    public Data() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
            }
            internal class UserDataSources
            {
                public UserDataSources() { }
                internal class Header
                {
                    public Header() { }
                }
            }
        }
    }
}
