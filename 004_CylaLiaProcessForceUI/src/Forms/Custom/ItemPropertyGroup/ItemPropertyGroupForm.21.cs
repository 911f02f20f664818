using System.Linq;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.WPF;
using CylaLia.Core.UI.WPF.ChildForm;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{ 
    /// <summary>
    /// Registers this screen under its form type, layout file and the "DORBEFEN_30" entry, gated by
    /// the two licence types given; the type string must match the layout file.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp","UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] {"DORBEFEN_30"}, RequiredLicenceType.All, RequiredLicenceType.CrossOver)] 
    class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application) { }

        // Left empty, so the form opens exactly as its layout file defines it.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            
        }

        internal class Controls
        {
            /// <summary>
            /// Nested classes mirror the layout's control tree and hold no identifiers yet.
            /// </summary>
            internal class Subgroups
            {
        	    internal class Columns
		        {
		        }
            }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
      }
}
