/*
 * Prepares the routing operation relations form by switching one combo box to show value
 * descriptions and then showing the form. The nested DataSources, Operation and Controls classes
 * hold only empty constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.PPE, RequiredLicenceType.StandardForms)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(false);
                // DisplayDesc makes the combo box show each valid value's description instead of
                // its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // This runs even when the item lookup throws, so the form is still shown and
                // unfrozen before the exception propagates.
                form.Visible = true;
                form.Freeze(false);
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

        public class Controls
        {
            public Controls()
            {
            }
        }
    }

}
