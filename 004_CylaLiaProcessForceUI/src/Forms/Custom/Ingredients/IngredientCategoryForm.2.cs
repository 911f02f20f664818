using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
	/// <summary>
	/// Registered under form type DORBEFEN_IDTIGC. The layout comes entirely from the XML, so there is
	/// nothing to set up in code.
	/// </summary>
	[LoadForm("UI/Forms/Custom/Ingredients/DORBEFEN_IngredientCategoryForm.xml", new[] { "DORBEFEN_IDTIGC" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Basic)]
	class IngredientCategoryForm : AbstractFormInitializer
	{
		public IngredientCategoryForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
		}

		public class Controls
		{
		}

		public class DataSources
		{
			public class DataTables
			{
			}

			public class DbDataSources
			{
			}

			public class UserDataSources
			{
			}
		}

		public class ChooseFromLists
		{
		}

		public class ContextMenuItems
		{
		}
	}
}
