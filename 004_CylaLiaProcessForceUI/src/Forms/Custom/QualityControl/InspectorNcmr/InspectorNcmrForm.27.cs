/*
 * Initializes a form loaded from its XML layout. Unlike the defect, defect-group and
 * inspector-group forms, its attribute asks for the enterprise licence type rather than the
 * standard one. InitializeForm only freezes the form, then shows and unfreezes it.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
 [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml",new[]{"DORBEFEN_4"}, LicenceType = RequiredLicenceType.ProcessForceEnterpriseLicence)]
 internal class InspectorNcmrForm:AbstractFormInitializer
 {
  public InspectorNcmrForm(Application application):base(application)
  {
   
  }
  
  public override void InitializeForm(Form form)
  {
   try
   {
    // Only this call is inside the try. Any exception it raises is caught and reported through the
    // status bar and ExceptionHandler.
    form.Freeze(true);
   }
   catch(Exception ex)
   {
    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
    ExceptionHandler.RegisterError(ex.Message, true, ex);
   }
   finally
   {
    // Because this is in the finally block, the form becomes visible and unfrozen whether or not
    // freezing succeeded.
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
  
  internal class DataSources
  {
   public DataSources()
   {
   }
   internal class UserDataSources
   {
    public UserDataSources()
    {
    }
   }
  }
  internal class ChooseFromLists
  {
   public ChooseFromLists()
   {
   }
  }
 }
}
