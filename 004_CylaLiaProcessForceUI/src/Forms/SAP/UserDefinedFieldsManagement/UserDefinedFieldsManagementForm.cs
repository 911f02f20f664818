/*
 * Holds the form type "31" and the id of its OK button.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.UserDefinedFieldsManagement
{
  class UserDefinedFieldsManagementForm
  {
    public const string FormType = "31";

    internal class Controls
    {
      public const string OkButton = "1";
    }
  }
}
