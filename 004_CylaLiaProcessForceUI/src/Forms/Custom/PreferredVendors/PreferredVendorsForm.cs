/*
 * Prepares the preferred-vendors form when it loads. It disables menu "1283", binds user-defined
 * fields taken from a new preferred-vendors document, and reads the U_MrpCreateVendorRow value
 * from @DORBEFEN_CONFIG. Unless that value is "Y", it hides the percentage and date columns of the
 * vendors matrix. Any error is reported, and the finally block still shows the form and unfreezes
 * it, so a failure partway leaves a usable form. The nested partial classes hold no members here.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.GridForm;
using CylaLia.Core.UI.GridForm.Attributes;
using SAPbouiCOM;
using CylaLia.Core.SAP;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using Column = SAPbouiCOM.Column;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PreferredVendors
{
    [LoadForm("PreferredVendorsForm", "UI/Forms/Custom/PreferredVendors/PreferredVendorsForm.xml", new[] { "PreferredVendors" }, RequiredLicenceType.ProductionManagementMRP, RequiredLicenceType.BaseProcessForce)]
    internal partial class PreferredVendorsForm : AbstractFormInitializer
    {
        public PreferredVendorsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws while columns and fields change; Freeze(false) in the
                // finally block always undoes it, even on error.
                form.Freeze(true);

                form.EnableMenu("1283", false);

                UDFInitializator.InitializeUserFields((IPreferredVendors)UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors), ref form);

                // The comparison is exact, so an empty result, "N" or lowercase "y" all lead to
                // the columns being hidden.
                var config = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_MrpCreateVendorRow");

                if (config != "Y")
                {
                    Item item = form.Items.Item("VendorsMtx");
                    var mtx = (Matrix)item.Specific;
                    var percentage = mtx.Columns.Item("Percentage");
                    var from = mtx.Columns.Item("StartDate");
                    var to = mtx.Columns.Item("EndDate");

                    // The columns are only hidden, not removed, so they stay in the matrix and can
                    // be shown again.
                    percentage.Visible = false;
                    from.Visible = false;
                    to.Visible = false;
                }

            }
            catch (Exception e)
            {
                // The error goes to the shared handler, and the form still opens through the
                // finally block.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal partial class Controls
        {
            internal partial class Header
            {
            }

            internal partial class Rows
            {
                internal partial class Columns
                {
                }
            }
        }

        internal partial class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }

                internal class Rows
                {
                }
            }
        }

        internal partial class ChooseFromLists
        {
        }
    }
}
