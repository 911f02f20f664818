/*
 * Registers the routing operation relations form with its XML layout and licence id.
 * Initialization sets one combo box to display descriptions, then shows and unfreezes the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPButtons = SAPbouiCOM.BoButtonTypes;
namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
	[LoadForm(FormType: "DORBEFEN_RtgOprRel", xmlFileName: "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", LicenceIdsRequired: new string[] { "DORBEFEN_MOR_OPR_REL" })]
	
	public class RoutingOperationRelationsForm : AbstractFormInitializer
	{
		#region Controls
		public class DataSources
		{
			#region Operation
			public class Operation
			{
			}
			#endregion Operation
		}
		public class Controls
		{
		}
		#endregion Controls
		#region Methods
		public RoutingOperationRelationsForm(SAPbouiCOM.Application application) : base(application)
		{ }
		[Log(AttributeExclude = true)]
		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			try
			{
				form.Freeze(false);
				// DisplayDesc makes combo box "relcbx" show each valid value's description instead
				// of its stored value.
				form.Items.Item("relcbx").DisplayDesc = true;
				
			}
			finally
			{
				// Done in finally, so the form is still shown and unfrozen if the item lookup
				// above throws.
				form.Visible = true;
				form.Freeze(false);
			}
		}
		#endregion Methods
	}
}
