/*
 * Registers the routing operation relations form. On initialization it switches one combo box to
 * show descriptions, then makes the form visible. Showing and unfreezing sit in a finally block,
 * so the form still appears if the item lookup throws.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", @"UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.PF_MANUFACTURING, RequiredLicenceType.PF_RUNTIME)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(false);
                // DisplayDesc makes the combo box show each valid value's description rather than
                // its stored code.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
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
