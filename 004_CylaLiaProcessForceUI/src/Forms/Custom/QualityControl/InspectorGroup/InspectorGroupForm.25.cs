/*
 * Initializes a form loaded from the XML layout given in its attribute, which asks for the
 * standard licence type. InitializeForm freezes the form and then, in a finally block, shows and
 * unfreezes it.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
 [global::CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new[]{"DORBEFEN_47"}, LicenceType = RequiredLicenceType.ProcessForceStandardLicence)]
 internal class InspectorGroupForm:AbstractFormInitializer
 {
  public InspectorGroupForm(Application application):base(application)
  {
   
  }
  
  public override void InitializeForm(Form form)
  {
   try
   {
    form.Freeze(true);
   }
   catch(Exception ex)
   {
    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
    ExceptionHandler.RegisterError(ex.Message, true, ex);
   }
   finally
   {
    form.Visible = true;
    // Calling Freeze(false) after setting Visible lets the form redraw once it is shown. This
    // happens even when the earlier Freeze call failed.
    form.Freeze(false);
   }
  }
  internal class Controls
  {
   public Controls()
   {
   }
  }
 }
}
