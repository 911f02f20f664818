namespace CylaLia.ProcessForce.UI.Forms.Custom.MORSplit
{
    public partial class MORSplitForm
    {
        /// <summary>The split screen's form type, under which its item event handler is registered.</summary>
        private const string FORM_TYPE = "DORBEFEN_MORSPLIT";
    }
}
