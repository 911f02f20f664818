/*
 * Shows the rework reason form, tied by the LoadForm attribute to its XML layout and a
 * Manufacturing_Control licence. InitializeForm only makes the loaded form visible.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  
  using SAPbouiCOM;

  using PostSharp.Patterns.Diagnostics;

  [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", "DORBEFEN_RWReason", RequiredLicenceType.Manufacturing_Control)]
  [Log(AttributePriority = 2)]
  public class ReworkReasonForm : AbstractFormInitializer
  {
    public ReworkReasonForm(Application application)
        : base(application)
    {
    }

    public override void InitializeForm(Form form)
    {
      form.Visible = true;
    }
  }
}
