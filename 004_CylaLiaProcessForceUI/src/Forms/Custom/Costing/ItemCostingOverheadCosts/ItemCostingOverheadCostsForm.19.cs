/*
 * Opens the item costing overhead costs form and gives the resizing logic its control list.
 * InitializeForm does no setup between freezing and unfreezing, so its only effect is to make the
 * form visible, with any error reported through ExceptionHandler. GetScalingData names three
 * controls by item id. The nested classes declare nothing but constructors.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Costing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Model;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.ValueObjects;
using CylaLia.ProcessForce.API.Documents.Costing.Shared;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, RequiredLicenceType.Enterprise, RequiredLicenceType.ProductionManagement)]
    class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try { 
                // Nothing happens between this call and the finally block; the try only guards
                // Freeze itself.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // A failure is reported and logged, and the finally block still shows and
                // unfreezes the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This runs on both paths, so the form becomes visible even if freezing threw.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
    
        // Lists controls by item id for resizing; items "1" and "2" get the same single false
        // flag, and DataMtx gets two flags, both true. The list grows past its initial capacity of
        // one to hold all three entries.
        public override List<Control> GetScalingData()
        {
            return new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true)
            };
        }
        // These nested classes, like the data source classes below, hold only empty constructors.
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
