/*
 * Registers the scrap-reason form for quality-control and standard licences, and its
 * initialization only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
	[LoadForm("UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml",
		new[] { "DORBEFEN_SCReason" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
	public class ScrapReasonForm : AbstractFormInitializer
	{
		public ScrapReasonForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			form.Visible = true;
		}
	}
}
