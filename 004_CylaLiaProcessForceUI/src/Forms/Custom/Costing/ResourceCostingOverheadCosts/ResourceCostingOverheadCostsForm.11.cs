/*
 * Prepares the resource-costing overhead-costs form and supplies its resize data, mirroring the
 * item-costing form apart from its ids. InitializeForm freezes the form, reports any exception
 * through ExceptionHandler, and in finally always shows and unfreezes it. GetScalingData returns a
 * new three-entry list. Controls "1" and "2" are each created with false, and "DataMtx" gets two
 * true flags. The nested DataSources and Controls classes declare no members.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.UI.Controls.DataMatrix;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Binds the class to its form id, XML layout and the "RCTOvrCst" menu id, with Advanced and
    /// then Basic as the licence values.
    /// </summary>
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, RequiredLicenceType.Advanced, RequiredLicenceType.Basic)]
      internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Only freezing happens here; the try still routes a failing Freeze to the error
                // display while finally unfreezes.
                form.Freeze(true);            
            }
            catch (Exception ex)
            {
                // The error is shown and swallowed, so opening the form never fails outward.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);               
            }
            finally
            {
                // Executes after both success and failure, leaving the form visible and unfrozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Returns a fresh list per call; "DataMtx" alone uses the three-argument constructor, with
        // both extra flags true.
        public override List<Control> GetScalingData()
        {
            return new List<Control>()
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true),
            };
        }

        // Naming scope for data sources and data tables; all nested classes here are empty.
        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }

                internal class Header
                {
                    public Header()
                    {
                    }
                }
            }
            internal class DataTables
            {
                public DataTables()
                {
                }

                internal class Data
                {
                    public Data()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }
        }

        // Naming scope for controls; declares no members.
        internal class Controls
        {
            public Controls()
            {
            }

            internal class Data
            {
                public Data()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }
    }
}
