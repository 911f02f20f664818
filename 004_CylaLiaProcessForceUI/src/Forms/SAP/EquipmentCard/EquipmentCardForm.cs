/*
 * Names the items of an equipment card form with form type "60150": text IDs for the MiCode,
 * MiName and apparatus type items, numeric IDs for the serial number fields, user data source
 * names and two context menu UIDs.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.XML;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.ProcessForce.Tools.Enums;

namespace CylaLia.ProcessForce.UI.Forms.SAP.EquipmentCard
{
    class EquipmentCardForm
    {
        public const string FormType = "60150";

        internal class Controls
        {
            public const string MiCodeStaticText = "MiCodeLbl";
            public const string MiCodeLinkButton = "MiCodeLnk";
            public const string MiCodeEditText = "MiCodeTbx";

            /// <summary>
            /// Each field pairs a StaticText caption with its input item; only MiCode also has a
            /// link button.
            /// </summary>
            public const string MiNameStaticText = "MiNameLbl";
            public const string MiNameEditText= "MiNameTbx";

            public const string ApparatusTypeStaticText = "AppTypeLbl";
            public const string ApparatusTypeComboBox = "AppTypeCmb";

            public const string PreviousSerialNoStaticText = "163";
            public const string PreviousSerialNoEditText = "171";

            public const string NewSerialNoStaticText = "164";
            public const string NewSerialNoEditText = "172";

            public const string SerialNoStaticText = "4";
            public const string SerialNoEditText = "44";
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                /// <summary>
                /// User data source names are separate from item IDs: the MiCode data source is
                /// "MICode", while its edit item is "MiCodeTbx".
                /// </summary>
                public const string MiCode = "MICode";
                public const string MiName = "MIName";
                public const string ApparatusType = "AppType";
            }
        }

        internal class ContextMenu
        {
            public const string Add = "1282";
            public const string Find = "1281";
        }


    }
}
