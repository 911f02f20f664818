// Replacement of the maker's framework (CylaLia.Core), written from its callers: positions and sizes
// that the screens lay out in code, given for the client's standard font (height 10, or the font
// height the caller names), scaled to the client's font as the form definitions are
// (ScalerCreatedForm).
using System;
using CylaLia.Core.Connection;

namespace CylaLia.Core.UI.Tools
{
    public static partial class FormTools
    {
        /// <summary>An item's position or size given for the font height fontSize, for the client's font.</summary>
        public static int UpdateByFontSize(int value, int fontSize = 10)
        {
            return (int)Math.Round(value * (double)ConnectionHolder.Application.FontHeight / fontSize);
        }

        /// <summary>A form's size given for the client's standard font, for the client's font.</summary>
        public static int UpdateFormByFontSize(int value)
        {
            return UpdateByFontSize(value);
        }
    }
}
