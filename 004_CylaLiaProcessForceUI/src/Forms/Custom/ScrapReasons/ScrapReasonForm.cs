/*
 * Shows the scrap reason form, tied by the LoadForm attribute to its XML layout and a
 * Manufacturing_Control licence. InitializeForm only makes the loaded form visible.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;

  using SAPbouiCOM;

  using PostSharp.Patterns.Diagnostics;

  [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", "DORBEFEN_SCReason", RequiredLicenceType.Manufacturing_Control)]
  [Log(AttributePriority = 2)]
  public class ScrapReasonForm : AbstractFormInitializer
  {
    public ScrapReasonForm(Application application)
        : base(application)
    {
    }

    public override void InitializeForm(Form form)
    {
      form.Visible = true;
    }
  }
}
