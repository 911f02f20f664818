/*
 * Opens the resource costing overhead costs form and provides its resize data, in the same way as
 * the item costing overhead form. The attribute ties the initializer to its XML layout, its object
 * type code and two licence types. InitializeForm only freezes the form, then shows and unfreezes
 * it, reporting any error. GetScalingData returns the three controls that resizing handles.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Costing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Model;
using CylaLia.ProcessForce.Model.Constraints;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.ValueObjects;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, RequiredLicenceType.Enterprise, RequiredLicenceType.ProductionManagement)]
    class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application) : base(application)
        {

        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze is the only call inside the try, so this method does no field or data
                // setup.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The error is displayed and logged, not rethrown, so the finally block still
                // runs.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is made visible and unfrozen whether or not Freeze succeeded.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // Gives three controls by item id: "1" and "2" with one false flag each, and DataMtx with
        // two true flags. The initial capacity of one is only a starting size, and the list holds
        // all three entries.
        public override List<Control> GetScalingData()
        {
            return new List<Control>(1)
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
        // The data table and user data source classes below contain no ids, only empty
        // constructors.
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
