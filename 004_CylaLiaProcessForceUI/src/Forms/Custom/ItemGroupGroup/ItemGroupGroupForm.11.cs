/*
 * Ties a form type to its layout XML, menu entry DORBEFEN_38 and an MRP licence through the
 * LoadForm attribute. The constructor only hands the application to the base class.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
	using CylaLia.Core.UI.Attributes;
	using CylaLia.Core.UI.Forms;
	using SAPbouiCOM;

	[LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.MRP, RequiredLicenceType.None)]
	class ItemGroupGroupForm : AbstractFormInitializer
	{
		public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application) { }

		// Left empty, so this class adds no set-up of its own when the form opens.
		public override void InitializeForm(Form form)
		{
		}

		internal class Controls
		{ } 

		internal class DataSources
		{
			internal class DataTables 
			{ }
			internal class DbDataSources
			{ }
			internal class UserDataSources 
			{ }
		}

		internal class ChooseFromLists
		{}
	}
}
