/*
 * Registers the ingredient daily value form, loaded from its XML resource under form type
 * DORBEFEN_IDTIDV with basic licence requirements; InitializeForm does nothing, so the form keeps
 * the layout and bindings defined in that XML.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI;
using CylaLia.Core.UI;
using Microsoft.Win32;
using CylaLia.ProcessForce.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SBOComp = SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    [LoadForm("UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml", new[] { "DORBEFEN_IDTIDV" }, RequiredLicenceType.Basic, RequiredLicenceType.Basic)]
    class IngredientDailyValueForm : AbstractFormInitializer
    {
        [LogAttribute]
        public IngredientDailyValueForm(Application application) : base(application)
        {
                     
        }

      
        // Left empty, so no items, columns or data sources are adjusted after the XML layout is
        // loaded.
        public override void InitializeForm(Form form)
        {
           
        }

        // These nested classes hold no members, matching the same empty layout in the master data
        // form.
        public class Controls
        {
        }

        public class DataSources
        {
            public class DataTables
            {
            }

            public class DbDataSources
            {
            }

            public class UserDataSources
            {
            }
        }

        public class ChooseFromLists
        {
        }

        public class ContextMenuItems
        {
        }
    }
}
