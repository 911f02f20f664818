namespace CylaLia.ProcessForce.UI.Forms.Custom.SerialTemplate
{
    internal partial class SerialTemplateForm
    {
        internal sealed partial class Controls
        {
            /// <summary>
            /// Item ids of the three format sections: distribution, manufacturing and lot.
            /// </summary>
            internal class Dist
            {
                public const string DistributionFormatId = "Dst";

            }

            internal class Manufacturing
            {
                public const string ManufacturingFormatId = "Mnf";

            }

            internal class Lot
            {
                public const string LotFormatId = "Lot";

            }

        }
    }
}
