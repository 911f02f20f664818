// Replacement of the maker's framework (CylaLia.Core), written from its callers: positions and sizes
// that screens give for the standard font (height 10) taken to the client's font.
using System;
using CylaLia.Core.Connection;

namespace CylaLia.Core.UI.Tools
{
    public static partial class FormTools
    {
        /// <summary>The value given for a font of height baseFontSize, at the client's font height.</summary>
        public static int UpdateByFontSize(int value, int baseFontSize = 10)
        {
            return (int)Math.Round(value * (double)ConnectionHolder.Application.FontHeight / baseFontSize);
        }
    }
}
