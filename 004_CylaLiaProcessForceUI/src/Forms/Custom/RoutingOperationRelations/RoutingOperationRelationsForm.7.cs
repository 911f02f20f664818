/*
 * Sets up the routing operation relations form, which the LoadForm attribute ties to an XML
 * layout, one object id and two licence types. Initialization switches the relcbx combo box to
 * show descriptions and then reveals and unfreezes the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.RecordBuilders;
using CylaLia.ProcessForce.UI.Extensions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.ProductionObligations, RequiredLicenceType.SemiProducts)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
        { }

        public override void InitializeForm(Form form)
        {
            try
            { 
                form.Freeze(false);
                // DisplayDesc makes the relcbx combo box show the description of the selected
                // value instead of the raw value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // In the finally block the form is shown and unfrozen even if looking up relcbx
                // throws, so it is not left hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public class Controls
        {
            public Controls()
            { }
        }

        public class DataSources
        {
            public DataSources()
            { } 
            public class Operation
            {
                public Operation()
                { }
            }
        }
    }
}
