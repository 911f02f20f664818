// Replacement of the maker's framework (CylaLia.Core), written from its callers. Requested by the
// DI side (upgrade actions take one and move it on); the UI side owns this type and absorbs this file.
namespace CylaLia.Core.UI.ProgressBars
{
    public partial class ProgressBarManager
    {
        /// <summary>The bar's current position.</summary>
        public int Posision { get; private set; }

        public string Text { get; private set; }

        public void SetValue(int position)
        {
            Posision = position;
        }

        public void SetText(string text)
        {
            Text = text;
        }
    }
}
