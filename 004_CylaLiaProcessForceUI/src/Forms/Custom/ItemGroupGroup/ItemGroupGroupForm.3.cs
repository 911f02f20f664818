/*
 * Registers a form through LoadForm, binding type ID DORBEFEN_ItemGrpGrp to its XML layout and
 * menu DORBEFEN_38 under the ProcessForce and Basic licences; the class defines only a constructor
 * and an InitializeForm that changes nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
	/// <summary>
	/// The type ID and menu DORBEFEN_38 must not collide with ItemGroupForm's DORBEFEN_OIGroup and
	/// DORBEFEN_37.
	/// </summary>
	[LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[]
	{
		"DORBEFEN_38"
	}, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
	internal class ItemGroupGroupForm : AbstractFormInitializer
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

		// Passes the Application straight to the base class.
		public ItemGroupGroupForm(Application application) : base(application)
		{
		}
		// Leaves the form as given and does not call the base implementation.
		public override void InitializeForm(Form form)
		{
		}
	}
}
