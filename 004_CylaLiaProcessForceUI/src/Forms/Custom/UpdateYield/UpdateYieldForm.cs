/*
 * Initializes the yield update form by setting its Items, Scraps and Copr user data sources to "T"
 * while the form is frozen, then releasing the COM wrappers it fetched.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.ExtendedTransactions;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Logging;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace CylaLia.ProcessForce.UI.Forms.Custom.UpdateYield
{
    /// <summary>
    /// The form type is registered for the single form type "DORBEFEN_UpdateYield", so this
    /// initializer runs only for the yield update screen.
    /// </summary>
    [LoadForm("DORBEFEN_UpdateYield", @"UI/Forms/Custom/UpdateYield/UpdateYieldForm.xml", new[] { "DORBEFEN_UpdateYield" }, RequiredLicenceType.ManufacturingOrder)]
    public class UpdateYieldForm : AbstractFormInitializer
    {
        #region Constructors

        public UpdateYieldForm(Application application)
            : base(application)
        {
        }

        #endregion

        #region IFormInitializer Members

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            try
            {
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;

                // The three flags start at "T" each time the form is initialized, whatever they
                // held before.
                userDataSources.Item("Items").Value = "T";
                userDataSources.Item("Scraps").Value = "T";
                userDataSources.Item("Copr").Value = "T";

                // The data source collections are COM objects, so they are released here once the
                // values are written.
                Memory.ReleaseComObject(dataSources,userDataSources);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen if a data source lookup
                // or assignment throws.
                form.Freeze(false);
            }
        }

        #endregion
    }
}
