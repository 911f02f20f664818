namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
	/// <summary>
	/// Provides methods handling GUIs for the Costed Bill of Materials module.
	/// </summary>
	internal partial class CostedBillOfMaterialsGuiManager
	{
	}
}
