using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
	/// <summary>
	/// This form needs the CostAccounting licence rather than ProcessForce, and its type ID uses
	/// the CT_PC prefix, not DORBEFEN.
	/// </summary>
	[LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[]
	{
		"DORBEFEN_74"
	}, RequiredLicenceType.CostAccounting, RequiredLicenceType.Basic)]
	internal class LabourGroupForm : AbstractFormInitializer
	{
		internal class Controls
		{
			internal class EditTexts
			{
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

		internal class ChooseFromLists
		{
		}

		// This form has no InitializeForm override, so it relies entirely on the base class after
		// its layout loads.
		public LabourGroupForm(Application application) : base(application)
		{
		}
	}
}
