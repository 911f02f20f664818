/*
 * Initializes a form whose layout comes from the XML file named in its attribute. InitializeForm
 * does no setup of its own: it freezes the form, then shows and unfreezes it.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
 /// <summary>
 /// The attribute pairs this class with its XML layout, an id string array and the standard
 /// ProcessForce licence type.
 /// </summary>
 [global::CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[]{"DORBEFEN_42"}, LicenceType = RequiredLicenceType.ProcessForceStandardLicence)]
 internal class DefectForm:AbstractFormInitializer
 {
  public DefectForm(Application application):base(application)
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
    // A failed Freeze is reported two ways: as a status-bar message under the given message key,
    // and to ExceptionHandler along with the original exception.
    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
    ExceptionHandler.RegisterError(ex.Message, true, ex);
   }
   finally
   {
    // This runs even if Freeze(true) threw, so the form is still shown and left unfrozen.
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
