/*
 * Opens the update yield form with its Items, Scraps and Copr user data sources all set to "T".
 * The form stays frozen while they are written and is unfrozen in a finally block, so it is
 * released even if a source lookup throws.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.UpdateYield
{
    [LoadForm(@"UI/Forms/Custom/UpdateYield/UpdateYieldForm.xml", new[]
        {
            "DORBEFEN_UpdateYield"
        },
            RequiredLicenceType.ManufacturingOrder
    )]
    public class UpdateYieldForm : AbstractFormInitializer
    {
        public UpdateYieldForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            try
            {
                DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                userDataSources.Item("Items").Value = "T";
                userDataSources.Item("Scraps").Value = "T";
                userDataSources.Item("Copr").Value = "T";
                // Releases the COM wrappers fetched above once the values are written.
                Memory.ReleaseComObject(dataSource, userDataSources);
            }
            finally
            {
                form.Freeze(false);
            }
        }



    }
}
