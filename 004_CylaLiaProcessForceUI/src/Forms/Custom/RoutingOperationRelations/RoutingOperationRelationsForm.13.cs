/*
 * Configures the routing operation relations form after its layout is loaded. It switches the
 * "relcbx" combo box to show descriptions, then makes the form visible and unfrozen.
 */
using System.Runtime.CompilerServices;
using PostSharp.Patterns.Diagnostics;

#pragma warning disable

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Forms;
  using CylaLia.ProcessForce.API.QueryModel.Query;
  using CylaLia.ProcessForce.Core.UI;
  using SAPbouiCOM;

  /// <summary>
  /// Binds this form to its XML layout and the "DORBEFEN_MOR_OPR_REL" entry, and requires the
  /// LicencedFunctionalities licence.
  /// </summary>
  [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.LicencedFunctionalities, RequiredLicenceType.None)]
  public class RoutingOperationRelationsForm : AbstractFormInitializer
  {
    public RoutingOperationRelationsForm(Application application) : base(application)
    {
      
    }

    public override void InitializeForm(Form form)
    {
    #pragma warning restore
        try
        {
          form.Freeze(false);
          // DisplayDesc makes the combo box show each valid value's description instead of its
          // stored code.
          form.Items.Item("relcbx").DisplayDesc = true;
        }
        finally
        {
          // Running in finally still shows and unfreezes the form if the item lookup above throws,
          // for example when "relcbx" is absent from the layout.
          form.Visible = true;
          form.Freeze(false);
        }
    }

    public class DataSources
    {
      public class Operation
      {
      }
    }

    public class Controls
    {
    }
  }
}
