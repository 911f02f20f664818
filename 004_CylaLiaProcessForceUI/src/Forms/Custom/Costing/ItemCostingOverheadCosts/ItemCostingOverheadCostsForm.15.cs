/*
 * Sets up an overhead-costs screen whose layout comes from the XML file named in LoadForm.
 * InitializeForm freezes the form, reports any error through the shared exception handler, and
 * then shows and unfreezes the form. GetScalingData gives the resizing logic three control
 * entries. The nested Controls and DataSources classes declare no members.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Data;
using CylaLia.ProcessForce.UI.Interfaces;
using CylaLia.ProcessForce.UI.Utility.Enums;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    /// <summary>
    /// Form type "DORBEFEN_ITCOverCst" is loaded from the XML layout and registered under menu entry
    /// "ITCOvrCst"; either an Administrator or a Production licence type is listed as required.
    /// </summary>
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, RequiredLicenceType.Administrator, RequiredLicenceType.Production)]
    class ItemCostingOverheadCostsForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application) : base(application)
        {
        }

        // Only freezing happens inside the try, so the form keeps the items from its XML layout
        // and nothing is added or bound here.
        public override void InitializeForm(Form form)
        {
            try
            {
                try
                {
                    form.Freeze(true);
                }

                catch (Exception exception)
                {
                    // The exception is registered and displayed rather than rethrown, so
                    // InitializeForm returns normally to its caller.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
            }
            finally
            {
                // This runs whether or not Freeze(true) threw, so the form is made visible and the
                // Freeze(true) call is paired with Freeze(false).
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public override List<Control> GetScalingData()
        {
            // Items "1" and "2" get a single false flag, while "DataMtx" gets two true flags; what
            // the flags mean is set by the Control constructor.
            return new List<Control>
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true)
            };
        }

        // These nested classes are empty, so they provide no item or column ID constants.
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
