/*
 * Registers the rework reason code form, linking its form type to an XML layout and a required
 * licence id; its initializer only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
	[LoadForm(FormType: "DORBEFEN_RWReasonCodes", xmlFileName: "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", LicenceIdsRequired: new string[] { "DORBEFEN_RWReason" })]
	
	public class ReworkReasonForm : AbstractFormInitializer
	{
		public ReworkReasonForm(SAPbouiCOM.Application application) : base(application)
		{
		}
		// The Log attribute with AttributeExclude keeps this method out of the PostSharp logging
		// aspect.
		[Log(AttributeExclude = true)]
		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			
				form.Visible = true;
		}
	}
}
