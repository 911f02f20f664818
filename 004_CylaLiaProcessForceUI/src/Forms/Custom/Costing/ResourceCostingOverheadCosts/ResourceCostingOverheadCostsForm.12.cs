/*
 * Registers the resource costing overhead costs form, which is loaded from its XML layout, and
 * supplies its resizing rules. The form needs the Base and SalesOrder licence types. It mirrors
 * the item version with a different form type and layout path. InitializeForm does no setup
 * between freezing and unfreezing, so opening the form just makes it visible. GetScalingData names
 * buttons "1" and "2" and the "DataMtx" matrix for resizing. The nested identifier classes have no
 * members here.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Exceptions;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BaseDocument;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCostingOverheadCost;
using CylaLia.ProcessForce.API.Resources;
using CylaLia.ProcessForce.UI.Formatting.Cells;
using CylaLia.ProcessForce.UI.Forms;
using System;
using System.Data;
using CylaLia.ProcessForce.Database;
using SAPbobsCOM;
using DataTable = System.Data.DataTable;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Filtering;
using CylaLia.ProcessForce.API.Services;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new[] { "RCTOvrCst" }, RequiredLicenceType.Base, RequiredLicenceType.SalesOrder)]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application)
          : base(application) { }

        // Only Freeze can throw inside the try block. Any such error is shown and swallowed, and
        // the finally block still displays and unfreezes the form.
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
                // Setting visibility in finally keeps the form from staying hidden after an error.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        #region GetScalingData
        // The resizing logic uses these three controls. The matrix "DataMtx" gets two true flags,
        // while both buttons are passed false.
        public override List<Control> GetScalingData()
        {
            // The capacity of 1 is just an initial size. Three entries are added, so the list
            // grows and returns a count of 3.
            return new List<Control>(1)
            {
                new Control("1", false)
                , new Control("2", false)
                , new Control("DataMtx", true, true)
            };
        }
        #endregion

        // These are empty groupings for the matrix control and its columns.
        internal class Controls
        {
            internal class Data
            {
                internal class Columns
                {
                }
            }
        }

        // These are empty groupings for the matrix's data table columns and the header user data
        // sources.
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
