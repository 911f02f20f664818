/*
 * Describes one form item as a plain data holder: the item's UI type, its form and user data
 * source UIDs, the bound data type and length, and display settings such as caption, default value
 * and valid values.
 */
using CylaLia.ProcessForce.API.DataClasses;
using CylaLia.ProcessForce.Tools.Helpers;
using CylaLia.ProcessForce.Tools.Enums;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Database;


namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger
{
    class PickOrderMessangerDataItem
    {
        public BoFormItemTypes FormItemType { get; set; }
        public int UdoDataLength { get; set; }
        public string ValOn { get; set; }
        public string ValOf { get; set; }
        public SAPbouiCOM.BoDataType UDOType { get; set; }
        public string UserDataSourceUID { get; set; }
        public string FormItemUID { get; set; }
        /// <summary>
        /// The class never initialises this, so it stays null until a caller assigns a dictionary.
        /// </summary>
        public Dictionary<string, string> ValidValues { get; set; }
        public string DefaultValue { get; set; }
        public bool DisplyDescription { get; set; }
        public string Caption { get; set; }
    }
}
