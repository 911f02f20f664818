namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTemplate
{
	partial class BatchTemplateForm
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

		internal partial class DataSources
		{
			internal partial class DataTables
			{
			}

			internal partial class DbDataSources
			{
			}

			internal partial class UserDataSources
			{
			}
		}
	}
}
