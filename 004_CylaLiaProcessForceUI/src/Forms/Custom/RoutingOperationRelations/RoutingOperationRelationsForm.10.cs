/*
 * Declares the routing operation relations form, loaded from its XML layout with one further name
 * and no licence types in its attribute. Initialization makes the relcbx combo show descriptions.
 * The finally block makes the form visible and unfrozen even when that step throws.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using IDataSource = CylaLia.Core.UI.DataSources;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    using PfConstants;
    [LoadForm("DORBEFEN_RtgOprRel",
          @"UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml",
      new[] { "DORBEFEN_MOR_OPR_REL" })]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
        {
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

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(false);

                // DisplayDesc makes the combo box show each valid value's description instead of
                // its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
