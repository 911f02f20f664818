namespace CylaLia.ProcessForce.UI.Forms.Custom.SerialTemplate
{
    internal partial class SerialTemplateForm
    {
        internal sealed partial class ChooseFromLists
        {
        }
    }
}
