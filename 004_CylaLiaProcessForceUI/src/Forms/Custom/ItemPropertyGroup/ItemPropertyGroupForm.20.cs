using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// The attribute ties the form type to its layout file, the DORBEFEN_30 menu entry and the
    /// Professional licence; the form type must match the one in the layout file.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(formType: "DORBEFEN_ItemPrpGrp", xmlFile: "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", menuPositions: new[] { "DORBEFEN_30" }, license: RequiredLicenceType.Professional)]

    class ItemPropertyGroupForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application) : base(application)
        {
        }

        // Left empty: the layout file supplies every control, so no setup runs after load.
        public override void InitializeForm(Form form)
        {
        }

        #region Classes

        internal class Controls
        {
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

    #endregion Classes
}
