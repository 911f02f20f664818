/*
 * Sets up the routing operation relations form. The LoadForm attribute gives its form type ID, XML
 * layout, DORBEFEN_MOR_OPR_REL object and licence types. Initialization sets one combo box to show
 * descriptions, then makes the form visible. The nested Controls, DataSources and Operation
 * classes are empty.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.Full, RequiredLicenceType.Basic)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public class Controls
        {
        }

        public class DataSources
        {
            public class Operation
            {
            }
        }

        public RoutingOperationRelationsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            
            try
        {
                form.Freeze(false);
                // DisplayDesc makes the relcbx combo box show each valid value's description
                // instead of its value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // Being in finally, the form is still shown and unfrozen if the relcbx lookup
                // throws.
                form.Visible = true;
                form.Freeze(false);
            }
}
    }
}
