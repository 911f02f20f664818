/*
 * Registers the scrap reason code form, linking its form type to an XML layout and a required
 * licence id; its initializer only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
	[LoadForm(FormType: "DORBEFEN_SCReasonCodes", xmlFileName: "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", LicenceIdsRequired: new string[] { "DORBEFEN_SCReason" })]
	
	public class ScrapReasonForm : AbstractFormInitializer
	{
		public ScrapReasonForm(SAPbouiCOM.Application application) : base(application)
		{
		}
		// AttributeExclude keeps this method out of the PostSharp logging aspect.
		[Log(AttributeExclude = true)]
		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			
				form.Visible = true;
		}
	}
}
