/*
 * Registers the rework-reason form for quality-control and standard licences, and its
 * initialization only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
	[LoadForm("UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml",
		new[] { "DORBEFEN_RWReason" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
	public class ReworkReasonForm : AbstractFormInitializer
	{
		public ReworkReasonForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			form.Visible = true;
		}
	}
}
