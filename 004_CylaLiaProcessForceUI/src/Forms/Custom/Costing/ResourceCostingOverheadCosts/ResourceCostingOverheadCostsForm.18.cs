/*
 * Sets up the resource costing overhead costs form and supplies its resize data. InitializeForm
 * only freezes the form. Its finally block then shows and unfreezes the form, so neither state is
 * left behind after an error. Any exception is reported through ExceptionHandler with its message.
 * GetScalingData builds a new list of three resizing entries on each call, keyed by item ids. The
 * nested classes declare no members.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Resizing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, RequiredLicenceType.ProceassForceFullUser, RequiredLicenceType.ProceassForceStandardUser)]
    class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // A new list is created on each call, so changes made by a caller do not carry over to the
        // next call. Only DataMtx uses the three-argument constructor, with both flags true. Items
        // 1 and 2 pass false.
        public override List<Control> GetScalingData()
        {
            List<CylaLia.Core.UI.Resizing.Control> controls = new List<CylaLia.Core.UI.Resizing.Control>()
            {
                new CylaLia.Core.UI.Resizing.Control("1", false),
                new CylaLia.Core.UI.Resizing.Control("2", false),
                new CylaLia.Core.UI.Resizing.Control("DataMtx", true, true)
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
