/*
 * Registers the routing operation relations form for manufacturing and standard licences. On
 * initialization it makes the "relcbx" item show descriptions rather than raw values. The finally
 * block then makes the form visible and unfrozen even if that step throws.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
	[LoadForm("UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml",
		new[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Standard)]
	public class RoutingOperationRelationsForm: AbstractFormInitializer
	{
		public RoutingOperationRelationsForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			try
			{
				form.Freeze(false);
				// With DisplayDesc set, the combo box shows each valid value's description instead
				// of its value.
				form.Items.Item("relcbx").DisplayDesc = true;
			
			}
			finally
			{
				form.Visible = true;
				form.Freeze(false);
			}
		}

		public class Controls
		{

		}

		public class DataSources
		{
			public class Operation
			{

			}
		}
	}
}
