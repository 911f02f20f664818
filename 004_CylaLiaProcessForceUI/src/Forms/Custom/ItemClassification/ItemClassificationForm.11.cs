using SAPbouiCOM;

using CylaLia.Core.UI;

using CylaLia.Core.UI.Forms;

using CylaLia.Core.UI.Forms.Interfaces;

using CylaLia.Core.UI.Forms.UDO;

using CylaLia.Core.UI.Menu;

using CylaLia.Core.UI.ChooseFromLists;

using CylaLia.Core.UI.Attributes;

using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.UI.Browser;

using CylaLia.Core.UI.Grid;



namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemClassification

{
    /// <summary>
    /// This path uses backslashes where the other forms use forward slashes; it is the same licence
    /// pair under form type DORBEFEN_32.
    /// </summary>
    [LoadForm("UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_32", RequiredLicenceType.CylaLiaView, RequiredLicenceType.ProcessForce)]

    class ItemClassificationForm : AbstractFormInitializer

    {

        public ItemClassificationForm(Application appl)

            : base(appl) { }



        [Log]

        public override void InitializeForm(Form form)

        {

            // Freeze and unfreeze are kept as a pair so setup steps can go between them without
            // flicker.
            form.Freeze(true);



            form.Freeze(false);

        }

    }

}
