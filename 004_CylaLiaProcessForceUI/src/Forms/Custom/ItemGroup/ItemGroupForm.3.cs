/*
 * Registers a form with the UI framework through LoadForm, which ties type ID DORBEFEN_OIGroup to
 * its XML layout and menu DORBEFEN_37, and requires the ProcessForce and Basic licences.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
	/// <summary>
	/// The type ID DORBEFEN_OIGroup and menu DORBEFEN_37 must stay unique among these forms.
	/// </summary>
	[LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[]
	{
		"DORBEFEN_37"
	}, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
	internal class ItemGroupForm : AbstractFormInitializer
	{
		internal class Controls
		{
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

		// Hands the SAP Business One Application to AbstractFormInitializer; the class keeps no
		// state of its own.
		public ItemGroupForm(Application application) : base(application)
		{
		}
		// Makes no change to the form and does not call the base implementation.
		public override void InitializeForm(Form form)
		{
		}
	}
}
