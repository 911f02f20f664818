/*
 * Initializes a form loaded from the XML layout named in its attribute, under the standard licence
 * type. Its setup is limited to freezing the form, then showing and unfreezing it.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
 [global::CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[]{"DORBEFEN_43"}, LicenceType = RequiredLicenceType.ProcessForceStandardLicence)]
 internal class DefectGroupForm:AbstractFormInitializer
 {
  public DefectGroupForm(Application application):base(application)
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
    // The error is both displayed and handed to ExceptionHandler. It is not rethrown, so control
    // moves on to the finally block.
    ExceptionHandler.RegisterError(ex.Message, true, ex);
   }
   finally
   {
    form.Visible = true;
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
