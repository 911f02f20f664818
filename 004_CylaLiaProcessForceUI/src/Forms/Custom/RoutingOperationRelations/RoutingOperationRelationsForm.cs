/*
 * Sets up the routing operation relations form, which is loaded from its XML layout under a
 * Manufacturing_Control licence. InitializeForm makes the relcbx item show descriptions and then
 * makes the form visible. The nested classes declare no members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;

  using SAPbobsCOM;

  using SAPbouiCOM;

  using PostSharp.Patterns.Diagnostics;

  [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.Manufacturing_Control)]
  [Log(AttributePriority = 2)]
  public class RoutingOperationRelationsForm : AbstractFormInitializer
  {
    public RoutingOperationRelationsForm(Application application) : base(application)
    {
    }

    public override void InitializeForm(Form form)
    {
      try
      {
        form.Freeze(false);
        // The combo box shows the descriptions of its valid values rather than their stored codes.
        form.Items.Item("relcbx").DisplayDesc = true;
      }
      finally
      {
        // This runs even if the relcbx lookup throws, so the form still appears, unfrozen.
        form.Visible = true;
        form.Freeze(false);
      }
    }

    public class Controls
    {
      public Controls()
      {
      }
    }

    public class DataSources
    {
      public DataSources()
      {
      }

      public class Operation
      {
        public Operation()
        {
        }
      }
    }
  }
}
