/*
 * Registers a form whose layout comes from the named XML file, opened from menu DORBEFEN_36 under
 * the ProcessForce and Basic licences.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
	/// <summary>
	/// The XML path is written with backslashes, while the other attributes shown use forward
	/// slashes.
	/// </summary>
	[LoadForm("DORBEFEN_ItemPhGrp", "UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new string[]
	{
		"DORBEFEN_36"
	}, RequiredLicenceType.ProcessForce, RequiredLicenceType.Basic)]
	internal class ItemPhraseGroupForm : AbstractFormInitializer
	{
		public ItemPhraseGroupForm(Application appl) : base(appl)
		{
		}
		public override void InitializeForm(Form form)
		{
		}
	}
}
