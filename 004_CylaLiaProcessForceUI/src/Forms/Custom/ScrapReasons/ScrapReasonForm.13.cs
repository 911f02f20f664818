/*
 * Registers the scrap reason codes form: the attribute binds it to its XML layout and the
 * "DORBEFEN_SCReason" entry under the ScrapReasonCodes licence. Initialization only shows the
 * form.
 */
using System.Runtime.CompilerServices;
using PostSharp.Patterns.Diagnostics;

#pragma warning disable

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
  using CylaLia.Core.DI.Database;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.ProcessForce.Models.Custom.ScrapReasons;

  using CylaLia.ProcessForce.Helpers;

  using SAPbouiCOM;
  using CylaLia.Core.UI;

  [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new[] { "DORBEFEN_SCReason", }, RequiredLicenceType.ScrapReasonCodes, RequiredLicenceType.None)]
  public class ScrapReasonForm : AbstractFormInitializer
  {
    public ScrapReasonForm(Application application) : base(application)
    {
      
    }
    
    public override void InitializeForm(Form form)
    {
    #pragma warning restore
          // The form is shown exactly as its XML layout defines it.
          form.Visible = true;
    }
  }
}
