// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Scales a form definition (XML of a batch action) to the client's font: the callers scale by the
// font scale times 0.6, so the client's standard font height of 10 (scale 10 / 6) leaves a form as
// it was designed.

using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class ScalerCreatedForm
    {
        private static readonly string[] sizeAttributes = { "left", "top", "width", "height", "client_width", "client_height" };

        /// <summary>The client's font height against the height of 6 that the form sizes are given in.</summary>
        public static float GetFontScale()
        {
            return ConnectionHolder.Application.FontHeight / 6f;
        }

        /// <summary>The form definition with the positions and sizes of its forms and items multiplied by the factor.</summary>
        public static string UpdateFormScale(string xml, float factor)
        {
            if (string.IsNullOrEmpty(xml) || Math.Abs(factor - 1f) < 0.001f)
                return xml;
            XDocument document = XDocument.Parse(xml);
            foreach (XElement element in document.Descendants().Where(p => p.Name.LocalName == "form" || p.Name.LocalName == "item"))
            {
                foreach (XAttribute attribute in element.Attributes().Where(p => sizeAttributes.Contains(p.Name.LocalName)))
                {
                    if (int.TryParse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                        attribute.Value = ((int)Math.Round(value * factor)).ToString(CultureInfo.InvariantCulture);
                }
            }
            return document.ToString(SaveOptions.DisableFormatting);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a form the add-on builds in code (not from a form definition) is scaled to the client's font
// as a form definition is (font scale times 0.6: the standard font height of 10 leaves it as built).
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
