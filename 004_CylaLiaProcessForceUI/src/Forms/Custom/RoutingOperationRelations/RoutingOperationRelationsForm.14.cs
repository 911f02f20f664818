/*
 * Registers the routing operation relations form with its XML layout and menu entry.
 * Initialization switches relcbx to display descriptions, then shows the form. The nested
 * Controls, DataSources and Operation classes hold only empty constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm(FormType: "DORBEFEN_RtgOprRel", XmlData: "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", AssociatedMenuUIDs: new string[] { "DORBEFEN_MOR_OPR_REL" })]
    [LogTrace()]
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
                // DisplayDesc makes relcbx show each valid value's description rather than the
                // value itself.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // This runs even if the relcbx lookup throws, so the form is still shown and
                // unfrozen.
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
