/*
 * Registers form type CT_PC_OLGR for menu entry DORBEFEN_74. It requires a Scheduler licence
 * rather than MRP.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.LabourGroup
{
	using CylaLia.Core.UI.Attributes;
	using CylaLia.Core.UI.Forms;

	[LoadForm("CT_PC_OLGR", "UI/Forms/Custom/LabourGroup/DORBEFEN_LabourGroupForm.xml", new string[] { "DORBEFEN_74" }, RequiredLicenceType.Scheduler, RequiredLicenceType.None)]
	class LabourGroupForm : AbstractFormInitializer
	{
		// With no InitializeForm override here, the base class behaviour applies when the form
		// opens.
		public LabourGroupForm(SAPbouiCOM.Application application) : base(application){ }

		internal class Controls
		{
			internal class EditTexts 
			{ }
		}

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
