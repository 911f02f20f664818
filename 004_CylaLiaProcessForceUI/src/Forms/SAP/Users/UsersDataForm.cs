/*
 * Holds the form type identifier "20700" for the users data form.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.Users
{
  class UsersDataForm
  {
    public const string FormTypeEx = "20700";
  }
}
