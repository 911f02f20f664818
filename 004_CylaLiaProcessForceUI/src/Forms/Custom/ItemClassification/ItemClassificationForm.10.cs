namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    /// <summary>
    /// Backslash path, unlike the forward slashes on the other forms; licensing is still Hana or CE
    /// for form type "DORBEFEN_32".
    /// </summary>
    [LoadForm(@"UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", new string[] { "DORBEFEN_32" }, RequiredLicenceType.Hana, RequiredLicenceType.CE)]
    [Log(AttributeExclude=true)]
    internal class ItemClassificationForm : AbstractFormInitializer
    {
        public ItemClassificationForm(Application appl) : base(appl)
        {
        }

        [Log(AttributeExclude=true)]
        public override void InitializeForm(Form form)
        {
        }
    }
}
