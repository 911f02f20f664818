// Replacement of the maker's framework (CylaLia.Core), written from its callers: the other objects
// the setup installs: query categories, saved queries, alerts, formatted searches, report layouts
// and simple (code/name) dictionaries.
using System;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Setup.UDO.Model
{
    public partial class QueryCategory
    {
        public string Name { get; set; }
    }

    public partial class Query
    {
        public string QueryCategory { get; set; }
        public string QueryDescription { get; set; }
        public string QueryString { get; set; }
    }

    public partial class Alert
    {
        public bool Active { get; set; }
        public string AlertName { get; set; }
        public string CategoryName { get; set; }
        public string QueryName { get; set; }
        public AlertManagementPriorityEnum Priority { get; set; }
        public string Param { get; set; }
        public int DayOfExecution { get; set; }
        public int FrequencyInterval { get; set; }
        public AlertManagementFrequencyType FrequencyType { get; set; }
        public DateTime ExecutionTime { get; set; }
        public BoYesNoEnum SaveHistory { get; set; }

        /// <summary>Installs the alert (its query must be installed) unless it is there.</summary>
        public CylaLia.Core.Exceptions.Result Install()
        {
            var result = new CylaLia.Core.Exceptions.Result();
            var log = new SetupLog();
            try
            {
                new Installer(string.Empty, log).InstallAlert(this);
            }
            catch (Exception e)
            {
                result.Add(new CylaLia.Core.Exceptions.Error(AlertName + ": " + e.Message));
            }
            return result;
        }
    }

    public partial class FormattedSearch
    {
        public string QueryCategoryName { get; set; }
        public string QueryName { get; set; }
        public string FormID { get; set; }
        public string ItemID { get; set; }
        public string ColID { get; set; }
        public BoFormattedSearchActionEnum ActionType { get; set; }
        public BoYesNoEnum Refresh { get; set; }
        public string FieldID { get; set; }
        public BoYesNoEnum ForceRefresh { get; set; }
        public BoYesNoEnum ByField { get; set; }
    }

    public partial class DocumentLayoutInfo
    {
        public DocumentLayoutInfo(string name, string fileName) : this(name, fileName, false) { }

        public DocumentLayoutInfo(string name, string fileName, bool isDefault)
            : this(name, fileName, isDefault, SAPbouiCOM.BoLanguages.ln_English) { }

        public DocumentLayoutInfo(string name, string fileName, bool isDefault, SAPbouiCOM.BoLanguages language)
        {
            Name = name;
            FileName = fileName;
            IsDefault = isDefault;
            Language = language;
        }

        public string Name { get; private set; }
        public string FileName { get; private set; }
        public bool IsDefault { get; private set; }
        public SAPbouiCOM.BoLanguages Language { get; private set; }
    }

    public partial class ReportLayoutInfo
    {
        public string MenuUID { get; set; }
        public string ReportTypeName { get; set; }
        public List<DocumentLayoutInfo> Reportlayouts { get; set; } = new List<DocumentLayoutInfo>();
    }

    /// <summary>A code/name master-data table with its user object and its menu entry.</summary>
    public partial class SimpleDictionary
    {
        public string MenuUid { get; set; }
        public string MenuCaption { get; set; }
        public int ParentMenuUid { get; set; }
        public int Position { get; set; }
        public string TableName { get; set; }
        public string TableDescription { get; set; }
        public string UdoCode { get; set; }
        public string UdoDescription { get; set; }
        public string CodeDescription { get; set; }
        public string NameDescription { get; set; }

        /// <summary>The dictionary's user fields besides Code and Name.</summary>
        public List<IUDOField> ExtraFields { get; } = new List<IUDOField>();
    }
}
