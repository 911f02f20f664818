// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a form the add-on builds in code (not from a form definition) is scaled to the client's font
// as a form definition is (font scale times 0.6: the standard font height of 10 leaves it as built).
using System;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class ScalerCreatedForm
    {
        /// <summary>Multiplies the positions and sizes of the form and its items by the font's factor.</summary>
        public static void UpdateFormByScale(Form form)
        {
            float factor = GetFontScale() * 0.6f;
            if (Math.Abs(factor - 1f) < 0.001f)
                return;
            foreach (Item item in form.Items)
            {
                item.Left = Scale(item.Left, factor);
                item.Top = Scale(item.Top, factor);
                item.Width = Scale(item.Width, factor);
                item.Height = Scale(item.Height, factor);
            }
            form.Width = Scale(form.Width, factor);
            form.Height = Scale(form.Height, factor);
        }

        private static int Scale(int value, float factor)
        {
            return (int)Math.Round(value * factor);
        }
    }
}
