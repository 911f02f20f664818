/*
 * Registers a form through LoadForm, binding type ID DORBEFEN_ItemPrpGrp to its XML layout and
 * menu DORBEFEN_30 under the ProcessForce and Basic licences.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
	[LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[]
	{
		"DORBEFEN_30"
	}, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
	internal class ItemPropertyGroupForm : AbstractFormInitializer
	{
		internal class Controls
		{
			/// <summary>
			/// Names nest as Controls.Subgroups.Columns, and none of these classes declares any
			/// members.
			/// </summary>
			internal class Subgroups
			{
				internal class Columns
				{
				}
			}
		}

		internal class DataSources
		{
			internal class UserDataSources
			{
			}
		}

		public ItemPropertyGroupForm(Application application) : base(application)
		{
		}
		// Makes no change to the form and does not call the base implementation.
		public override void InitializeForm(Form form)
		{
		}
	}
}
