using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
	[LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[]
	{
		"DORBEFEN_35"
	}, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
	internal partial class ItemPhrasesForm : AbstractFormInitializer
	{
		internal partial class Controls
		{
			/// <summary>
			/// These strings must equal the item IDs in DORBEFEN_ItemPhrasesForm.xml. Renaming a
			/// control there without changing it here breaks lookups by these names.
			/// </summary>
			static Controls()
			{
				Rectangle = "ClassRect";
				PhCodeETB = "CodBox";
			}
		}

		internal class DataSources
		{
			internal class DataTables
			{
			}

			internal class DbDataSources
			{
			}

			internal class UserDataSources
			{
			}
		}

		public partial struct ChooseFromLists
		{
			/// <summary>
			/// This must match the choose-from-list ID declared in the layout file.
			/// </summary>
			static ChooseFromLists()
			{
				GroupCFL = "CFL_1";
			}
		}

		public ItemPhrasesForm(Application application) : base(application)
		{
		}
		// This is empty, so the control and list IDs above are only names for other code to use.
		public override void InitializeForm(Form form)
		{
		}
	}
}
