using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors
{
    [UDOObject(ObjectTypes.PreferredVendors, ObjectTypes.ItemPreferredVendors, ObjectTypes.DORBEFEN_OPRV, ObjectTypes.DORBEFEN_OPVR)]
    public partial class PreferredVendors : UDOBean, IPreferredVendors
    {
        private readonly PreferredVendorsRows rows;

        public PreferredVendors(string token) : base(token)
        {
            rows = RegisterChild(new PreferredVendorsRows(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OPVR"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPVR"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }

        public IPreferredVendorsRows Rows
        {
            get { return rows; }
        }

        public string GetDefaultVendorCode()
        {
            var line = rows.FirstOrDefault(p => p.U_IsDefault == YesNoType.Yes);
            return line == null ? string.Empty : (line.U_VendorCode ?? string.Empty);
        }

        public void SetDefaultVendor(int row)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                rows.SetCurrentLine(i);
                rows.U_IsDefault = i == row ? YesNoType.Yes : YesNoType.No;
            }
        }
    }

    public class PreferredVendorsRows : ChildBeans<IPreferredVendorsRows>, IPreferredVendorsRows
    {
        public PreferredVendorsRows(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PVR1"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_VendorCode { get { return Get<string>(); } set { Set(value); } }
        public YesNoType U_IsDefault { get { return Get<YesNoType>(); } set { Set(value); } }
        public double U_Percentage { get { return Get<double>(); } set { Set(value); } }
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }

        /// <summary>Whether the current line already holds a vendor.</summary>
        public bool IsFilled
        {
            get { return !string.IsNullOrEmpty(U_VendorCode); }
        }

        /// <summary>The current line's vendor name, from the business partner master data (see FillUserDataSources).</summary>
        public string DS_VendorName { get; private set; }

        /// <summary>Fills the current line's values that come from master data rather than from the line itself.</summary>
        public void FillUserDataSources()
        {
            DS_VendorName = string.IsNullOrEmpty(U_VendorCode) ? string.Empty
                : QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "OCRD", "CardName", "CardCode", U_VendorCode) ?? string.Empty;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors
{
    public partial interface IPreferredVendors
    {
        /// <summary>Marks the lines of the vendor as default and every other vendor line as not (an empty line stays empty).</summary>
        void SetDefaultVendor(string vendorCode);

        /// <summary>
        /// Whether a save checks the percentages of the vendors' periods. The item master data
        /// screen turns it off for the save that appends its preferred vendor; no file gives the
        /// check itself, so no save makes one (see the README).
        /// </summary>
        bool ValidatePeriodsPercentage { get; set; }
    }

    public partial class PreferredVendors
    {
        public bool ValidatePeriodsPercentage { get; set; } = true;

        public void SetDefaultVendor(string vendorCode)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                rows.SetCurrentLine(i);
                if (!rows.IsFilled)
                {
                    continue;
                }
                rows.U_IsDefault = rows.U_VendorCode == vendorCode ? YesNoType.Yes : YesNoType.No;
            }
        }
    }
}
