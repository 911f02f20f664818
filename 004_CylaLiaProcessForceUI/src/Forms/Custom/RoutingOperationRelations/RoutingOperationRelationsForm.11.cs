/*
 * Sets up the routing operation relations form, which the LoadForm attribute ties to a form key
 * and an XML layout. InitializeForm unfreezes the form, makes one combo box show descriptions, and
 * then shows the form.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Basic)]
    public class RoutingOperationRelationsForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(false);

                // The item named relcbx shows the descriptions of its valid values instead of the
                // raw values.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // This runs in finally, so the form is shown and unfrozen even when looking up
                // relcbx throws.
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
