/*
 * Prepares a new serial template form while the form is frozen. It adds user fields from an empty
 * serial template document, seeds row 0 of the header data source with default date formats and
 * zero counters, and then selects the distribution section. Errors go to the status bar, and
 * afterwards the form is always shown and unfrozen.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SerialTemplate
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.Packages;
    using SAPbouiCOM;
    using System;
    using CylaLia.Core.UI.Extensions;

    [LoadForm("UI/Forms/Custom/SerialTemplate/DORBEFEN_SerialTemplate.xml",
                new string[] { "DORBEFEN_69" }, LicenceDefinitions.SerialTemplateLicences)]
    internal partial class SerialTemplateForm : AbstractFormInitializer
    {
        public SerialTemplateForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                var currentSt = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.SerialTemplates) as API.Documents.SerialTemplate.ISerialTemplate;
                API.UI.Tools.UDFInitializator.InitializeUserFields(currentSt, ref form);
                var dataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
                // The three date format fields all start as year-month-day. The three counters
                // below start at "0" and are written as text.
                dataSource.SetValue("U_DistDtFr", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_MnfDtFr", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_LotDtFrmt", 0, "yyyy-MM-dd");
                dataSource.SetValue("U_DistCntr", 0, "0");
                dataSource.SetValue("U_LotCntr", 0, "0");
                dataSource.SetValue("U_MnfCntr", 0, "0");
                // The click runs last, after the data source defaults are in place, and uses the
                // item ID from Controls.Dist.
                form.Items.Item(Controls.Dist.DistributionFormatId).Click(BoCellClickType.ct_Regular);
            }
            catch (Exception exception)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_FormTypeEx_FormInitError", exception.Message);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
