/*
 * Integer color constants for row backgrounds, item kinds and routing levels, shared by the costed
 * bill of materials screens as plain values.
 */
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    class Color
    {
        /// <summary>
        /// The two row backgrounds are separate values, so alternating rows can be told apart.
        /// </summary>
        public const int RowDarkBackground = 12970218;
        public const int RowLightBackground = 13040639;

        public const int FinalGood = 8342016;
        public const int SemiGood = 13015296;

        public const int RawMaterial = 10579968;
        public const int Coproduct = 7209087;
        public const int Scrap = 211;

        public const int Routing = 109;
        public const int Operation = 7312;
        public const int Resource = 14772;
        public const int ResourceDetails = 22232;
    }
}
