/*
 * Binds the down time document to UDO DORBEFEN_DownTime, header table DORBEFEN_ODTM, and one child
 * collection of reason lines in DORBEFEN_DTM1. Stored header fields go through the inherited Get
 * and Set. The names shown beside them go through GetFormValue and SetFormValue instead, and
 * FormDataSources maps each of those to a user data source of the form. LookUpFormValues fills
 * those screen values from the stored codes and ids. It looks up the resource name in the resource
 * table and builds employee names from employee data.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.DownTime
{
    [UDOObject(ObjectTypes.DownTime, ObjectTypes.Document_DownTime, ObjectTypes.DORBEFEN_DownTime)]
    public partial class DownTime : CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlUDOBean, IDownTime
    {
        /// <summary>
        /// Built once in the constructor and handed out unchanged by Reasons, so every caller works
        /// on the same line collection.
        /// </summary>
        private readonly DownTimeLines reasons;

        public DownTime(string token) : base(token)
        {
            // The lines are registered with this header under the name "Reasons". The returned
            // object is kept so that Reasons gives back exactly the registered collection.
            reasons = RegisterChild(new DownTimeLines(this), "Reasons");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_DownTime"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ODTM"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_DocDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public int U_TechnicID { get { return Get<int>(); } set { Set(value); } }
        public int U_ReporterID { get { return Get<int>(); } set { Set(value); } }
        public int U_ClosedBy { get { return Get<int>(); } set { Set(value); } }
        public int U_MorDE { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// The screen shows U_MorDN as MorDe; a value of 0 or less is shown as empty.
        /// </summary>
        public int U_MorDN { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RscLine { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_StartTime { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_EndTime { get { return Get<int>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.DownTime
{
    public partial interface IDownTime
    {
        /// <summary>The reasons of the down time (table DORBEFEN_DTM1); as a collection, the current line.</summary>
        IDownTimeLines Reasons { get; }
    }

    /// <summary>Reasons lines (table DORBEFEN_DTM1); as a collection, the current line.</summary>
    public interface IDownTimeLines : IUDOChildBean, IEnumerable<IDownTimeLines>
    {
        string U_ReasonCode { get; set; }
        string U_Remarks { get; set; }
        string U_Type { get; set; }
    }

    /// <summary>
    /// The down time's screen shows, beside its own fields, the names of the records it points at:
    /// the resource, the technician, the employee who closed it, the reporter and the
    /// manufacturing order's number, in user data sources of its form.
    /// </summary>
    public partial class DownTime
    {
        /// <summary>
        /// Returns the collection built in the constructor; it is never replaced.
        /// </summary>
        public IDownTimeLines Reasons
        {
            get { return reasons; }
        }

        /// <summary>
        /// These five values live only in the form's user data sources, not in the table. Each
        /// property name, odd spellings included, is a key of FormDataSources, so renaming one
        /// means changing that key too.
        /// </summary>
        public string ResourceName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string TechnicalNAmew { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string Createbyname { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string ReporeterName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string MorDe { get { return GetFormValue(); } set { SetFormValue(value); } }

        /// <summary>
        /// Maps each screen-only property to its data source id, for example ResourceName to
        /// RscName. A new dictionary is built on every read.
        /// </summary>
        protected override IDictionary<string, string> FormDataSources
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "ResourceName", "RscName" },
                    { "TechnicalNAmew", "TechName" },
                    { "Createbyname", "ClsByName" },
                    { "ReporeterName", "RepName" },
                    { "MorDe", "MorDocNum" },
                };
            }
        }

        protected override void LookUpFormValues()
        {
            // Finds the row of @DORBEFEN_ORSC whose U_RscCode equals this document's resource
            // code. It copies that row's U_RscName column into the ResourceName property.
            LookUp("@DORBEFEN_ORSC", "U_RscCode", U_RscCode, new Dictionary<string, string> { { "U_RscName", "ResourceName" } });
            // The technician, the employee who closed the document and the reporter each get their
            // name from their employee id. An id of 0 or less leaves the name empty.
            TechnicalNAmew = EmployeeName(U_TechnicID);
            Createbyname = EmployeeName(U_ClosedBy);
            ReporeterName = EmployeeName(U_ReporterID);
            // U_MorDN 1052 shows "1052", while 0 shows an empty field rather than "0".
            MorDe = U_MorDN > 0 ? U_MorDN.ToString() : string.Empty;
        }

        /// <summary>"first last" of the employee, as the screen writes it when one is chosen; empty without one.</summary>
        private string EmployeeName(int employeeId)
        {
            // An id of 0 or less stands for no employee and skips the lookup.
            if (employeeId <= 0)
            {
                return string.Empty;
            }
            Dictionary<string, string> data = CylaLia.ProcessForce.API.Tools.EmployeeTools.GetEmployeeData(Token, employeeId);
            // No employee data gives an empty name. Otherwise, firstName X and lastName Y give "X
            // Y", joined by one space.
            return data.Count == 0 ? string.Empty : string.Format("{0} {1}", data["firstName"], data["lastName"]);
        }
    }

    /// <summary>
    /// The reason lines of one down time, bound to the header bean passed in. As the interface
    /// says, the same object is both the collection and its current line.
    /// </summary>
    public class DownTimeLines : ChildBeans<IDownTimeLines>, IDownTimeLines
    {
        public DownTimeLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_DTM1"; }
        }

        /// <summary>
        /// These read and write the current line's fields. ReasonName below is a plain property and
        /// is not stored in DORBEFEN_DTM1.
        /// </summary>
        public string U_ReasonCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Type { get { return Get<string>(); } set { Set(value); } }

        /// <summary>The name of the reason, shown beside its code; not stored.</summary>
        public string ReasonName { get; set; }
    }
}
