/*
 * Registers the item costing overhead costs form, which is loaded from its XML layout, and
 * supplies its resizing rules. The form needs the Base and SalesOrder licence types.
 * InitializeForm only freezes the form and then shows and unfreezes it, so no extra setup happens
 * when it opens. GetScalingData lists three controls for the resizing logic: buttons "1" and "2",
 * and the "DataMtx" matrix. The nested classes have no members here and only group identifiers.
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
using CylaLia.ProcessForce.API.Documents.Costing.ItemCostingOverheadCost;
using CylaLia.ProcessForce.API.Items;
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new[] { "ITCOvrCst" }, RequiredLicenceType.Base, RequiredLicenceType.SalesOrder)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application)
          : base(application) { }

        // Nothing runs between freeze and unfreeze, so the catch only matters if Freeze itself
        // throws. In every case the form ends up visible and unfrozen.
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
                // The form is shown in finally, so it also appears after a reported error.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        #region GetScalingData
        // The resizing framework reads this list to decide how each named control behaves when the
        // form is resized. "DataMtx" is the only entry with two true flags.
        public override List<Control> GetScalingData()
        {
            // The constructor argument 1 is only an initial capacity. The initializer adds three
            // controls and the list grows to hold them, so the count is 3, not 1.
            return new List<Control>(1)
            {
                new Control("1", false)
                , new Control("2", false)
                , new Control("DataMtx", true, true)
            };
        }
        #endregion

        // These are empty groupings for the matrix control's identifiers and its column names.
        internal class Controls
        {
            internal class Data
            {
                internal class Columns
                {
                }
            }
        }

        // These are empty groupings for the data table behind the matrix, with its columns, and
        // for the header user data sources.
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
