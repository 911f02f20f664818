/*
 * Registers the rework reason codes form: the LoadForm attribute ties it to its XML layout and the
 * "DORBEFEN_RWReason" entry under the ReworkReasonCodes licence. Initialization only makes the
 * loaded form visible.
 */
using System.Runtime.CompilerServices;
using PostSharp.Patterns.Diagnostics;

#pragma warning disable

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
  using CylaLia.Core.DI.Database;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.ProcessForce.Models;
  
  using CylaLia.ProcessForce.Models.Custom.Reasons;
  using CylaLia.ProcessForce.Models.Custom.ScrapReasons;

  
  using CylaLia.ProcessForce.Helpers;

  using SAPbouiCOM;
  using CylaLia.Core.UI;

  [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new[] { "DORBEFEN_RWReason", }, RequiredLicenceType.ReworkReasonCodes, RequiredLicenceType.None)]
  public class ReworkReasonForm : AbstractFormInitializer
  {
    public ReworkReasonForm(Application application) : base(application)
    {
      
    }
    public override void InitializeForm(Form form)
    {
    #pragma warning restore
          // No items or data sources are set up here, so the form appears exactly as its XML
          // layout defines it.
          form.Visible = true;
    }
  }
}
