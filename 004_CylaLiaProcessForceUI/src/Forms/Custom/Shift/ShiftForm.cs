using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Shift
{

	/// <summary>
	/// Registered for menu "DORBEFEN_21"; InitializeForm has nothing to run, so the form is shown
	/// without setup code.
	/// </summary>
	[LoadForm("DORBEFEN_Shift", "UI/Forms/Custom/Shift/DORBEFEN_ShiftForm.xml", new[] { "DORBEFEN_21" })]
	internal class ShiftForm : AbstractFormInitializer
	{
		public ShiftForm(Application application) : base(application)
		{
		}

		public override void InitializeForm(Form form)
		{
		}

		internal class Controls
		{
		}
	}
}
