/*
 * Groups the item IDs of the serial template form's three format sections, distribution,
 * manufacturing and lot, each in its own nested class.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SerialTemplate
{
    internal partial class SerialTemplateForm
    {
        internal sealed partial class Controls
        {
            internal partial class Dist
            {
                /// <summary>
                /// InitializeForm clicks this item so that the distribution section is active when
                /// the form opens.
                /// </summary>
                public const string DistributionFormatId = "Dst";

            }

            internal partial class Manufacturing
            {
                public const string ManufacturingFormatId = "Mnf";

            }

            internal partial class Lot
            {
                public const string LotFormatId = "Lot";

            }

        }
    }
}
