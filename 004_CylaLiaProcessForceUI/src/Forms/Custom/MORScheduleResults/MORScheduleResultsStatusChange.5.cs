/*
 * Declares the initializer for the schedule-results status change form. Its attribute ties it to
 * its XML layout and the form type "DORBEFEN_SchBoaStaCha", and requires the SAPB1 platform and
 * the StandardPlus package. InitializeForm has an empty body, so this class adds no setup when the
 * form opens.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Navigation;
using CylaLia.Core.UI.Navigation.Commands;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Controls;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using Document = SAPbouiCOM.Document;


namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm(XmlPath: @"UI/Forms/Custom/MORScheduleResults/DORBEFEN_MORScheduleResultsStatusChange.xml", FormTypes: new[] { "DORBEFEN_SchBoaStaCha" }, RequiredLicensePlatform: RequiredLicenceType.SAPB1, RequiredLicensePackage: RequiredLicenceType.StandardPlus)]
    public class MORScheduleResultsStatusChange : AbstractFormInitializer
    {
        private static string query = string.Empty;

        public MORScheduleResultsStatusChange(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {


        }
    }



}
