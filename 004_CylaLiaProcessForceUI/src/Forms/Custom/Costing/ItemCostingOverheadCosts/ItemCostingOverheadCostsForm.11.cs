/*
 * Prepares the item-costing overhead-costs form and supplies its resize data. InitializeForm only
 * freezes the form and then, in finally, makes it visible and unfreezes it. Any exception is
 * reported through ExceptionHandler instead of escaping. GetScalingData returns a fresh list of
 * three resize entries. Controls "1" and "2" are each created with false, and the "DataMtx"
 * control is created with two true flags. The nested DataSources and Controls classes declare no
 * members.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Controls.DataMatrix;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    /// <summary>
    /// Binds the class to its form id, XML layout and the "ITCOvrCst" menu id, passing Advanced and
    /// then Basic as the two licence values.
    /// </summary>
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, RequiredLicenceType.Advanced, RequiredLicenceType.Basic)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Nothing is set up between freezing and unfreezing. The try still matters,
                // because if Freeze throws, the error is reported and the finally block shows and
                // unfreezes the form.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs on every path, so the form is always left visible and unfrozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Builds a new list on each call, so a caller changing the returned list does not affect
        // later calls. "DataMtx" is the only entry using the three-argument constructor.
        public override List<Control> GetScalingData()
        {
            return new List<Control>()
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true),
            };
        }

        // Naming scope for data sources and data tables; none of these nested classes declare
        // members.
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
