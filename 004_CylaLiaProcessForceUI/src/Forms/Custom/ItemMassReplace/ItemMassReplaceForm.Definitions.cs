namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemMassReplace
{
	partial class ItemMassReplaceForm
	{
		internal partial class Controls
		{
		}

		internal partial class DataSources
		{
		}

		internal partial class ChooseFromLists
		{
		}

		internal partial class Controls
		{
			internal partial class BillOfMaterials
			{
			}
		}

		internal partial class DataSources
		{
			internal partial class UserDataSources
			{
			}

			internal partial class DataTables
			{
			}
		}

		internal partial class Controls
		{
			internal partial class BillOfMaterials
			{
				internal partial class Columns
				{
				}
			}
		}

		internal partial class DataSources
		{
			internal partial class DataTables
			{
				internal partial class BillOfMaterials
				{
					internal partial class Columns
					{
					}
				}
			}
		}
	}
}
