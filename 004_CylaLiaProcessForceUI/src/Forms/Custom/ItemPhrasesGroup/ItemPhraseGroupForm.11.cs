/*
 * Registers form type DORBEFEN_ItemPhGrp for menu entry DORBEFEN_36 under an MRP licence. Its
 * initializer is empty.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
	using CylaLia.Core.UI.Attributes;
	using CylaLia.Core.UI.Forms;
	using SAPbouiCOM;

	/// <summary>
	/// Each escaped \\ in the layout path stands for a single backslash character.
	/// </summary>
	[LoadForm("DORBEFEN_ItemPhGrp", "UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.MRP, RequiredLicenceType.None)]
	class ItemPhraseGroupForm : AbstractFormInitializer
	{
		public ItemPhraseGroupForm(SAPbouiCOM.Application appl) : base(appl) { }

		public override void InitializeForm(Form form)
		{
		}
	}
}
