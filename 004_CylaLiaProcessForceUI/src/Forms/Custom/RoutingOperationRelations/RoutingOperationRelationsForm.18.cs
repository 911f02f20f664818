/*
 * Sets up the routing operation relations form for the manufacturing edition and licence. On
 * initialization it switches the relcbx combo box to show descriptions and then reveals the form.
 * The finally block shows and unfreezes the form even when the combo setup throws, and the
 * exception still propagates.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Core.Licence;
using CylaLia.ProcessForce.Core.Logging;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations {
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new[] { "DORBEFEN_MOR_OPR_REL" }, RequiredBaseType.ManufacturingEdition, RequiredLicenceType.Manufacturing)]
    [Log(AttributeExclude = true)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer {
        public RoutingOperationRelationsForm(Application application) : base(application) {
        }

        [Log(AttributeExclude = false)]
        public override void InitializeForm(Form form) {
            try {
                form.Freeze(false);
                // DisplayDesc makes the combo box show each valid value's description instead of
                // its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            } catch (Exception) { throw; } finally {
                // This runs whether or not the combo setup succeeded, so a failure there still
                // leaves the form visible and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public class Controls {
            public Controls() { }
        }

        public class DataSources {
            public DataSources() {
            }

            public class Operation {
                public Operation() { }
            }
        }
    }
}
