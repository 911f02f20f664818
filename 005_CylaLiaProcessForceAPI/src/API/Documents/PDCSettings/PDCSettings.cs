/*
 * Maps the shop floor terminal settings onto a single DORBEFEN_OPDC header with no line
 * collection, so the constructor registers no child. Every stored field is read and written
 * through the base bean's Get and Set. QueryName alone is a plain property held on the instance.
 * The interface fixes what callers see, and the class supplies the object and table names that its
 * overrides hand to the base bean.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PDCSettings
{
    /// <summary>Shop floor terminal settings (UDO and header DORBEFEN_OPDC; fields as the database part declares them).</summary>
    public interface IPDCSettings : IUDOBean, UIUDOBean
    {
        /// <summary>
        /// Code and Name are the record's own identifying fields. The U_ fields after them are the
        /// settings themselves.
        /// </summary>
        string Code { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Settings fields are strings unless declared otherwise. Only U_TaskListID and
        /// U_DelayClDialog are integers.
        /// </summary>
        string U_Theme { get; set; }
        string U_Color { get; set; }
        string U_Language { get; set; }
        string U_ScrKeyboard { get; set; }
        string U_WMSSwitchBtn { get; set; }
        string U_DflSearch { get; set; }
        string U_RscCode { get; set; }
        string U_MngBoard { get; set; }
        string U_PdcSetEn { get; set; }
        string U_PdcSettings { get; set; }
        string U_AutLftQty { get; set; }
        string U_Activity { get; set; }
        string U_ActType { get; set; }
        string U_PdcDefView { get; set; }
        string U_UserSettings { get; set; }
        /// <summary>
        /// Integer ID of the task list query. Its name travels separately in QueryName.
        /// </summary>
        int U_TaskListID { get; set; }
        string U_ShowDatePick { get; set; }
        string U_AttFromMOR { get; set; }
        string U_AttFromBOM { get; set; }
        string U_AttFromItD { get; set; }
        string U_PDCMemo { get; set; }
        string U_PDCLocalizations { get; set; }
        string U_PDCSynchLines { get; set; }
        /// <summary>
        /// Integer setting, read through Get&lt;int&gt; unlike the string flags around it.
        /// </summary>
        int U_DelayClDialog { get; set; }
        string U_PDCForceTare { get; set; }
        string U_PDCShowAllTasks { get; set; }
        string U_PDCReceiptMode { get; set; }
        string U_PDCIssueMode { get; set; }
        string U_PDCWeightRangeMode { get; set; }
        string U_PDCConfirmEveryWeight { get; set; }
        string U_DisRscOccupWrng { get; set; }
        string U_MultipleResourcesView { get; set; }
        string U_PDCAirM { get; set; }
        string U_PDCDOb { get; set; }
        string U_PDCDfltWhsFromMO { get; set; }
        string U_ItemDescriptionFunction { get; set; }
        /// <summary>
        /// Adding a stored setting means declaring it here and adding a matching Get/Set property
        /// in the class. Otherwise callers holding the interface cannot reach it.
        /// </summary>
        string U_IssueReceiptFunction { get; set; }

        /// <summary>Name of the task list query picked for U_TaskListID; shown on the screen, not stored.</summary>
        string QueryName { get; set; }
    }

    /// <summary>
    /// The attribute lists three object type constants for this class.
    /// </summary>
    [UDOObject(ObjectTypes.PDCSettings, ObjectTypes.DORBEFEN_OPDCS, ObjectTypes.bo_PDCSettings)]
    public class PDCSettings : UDOBean, IPDCSettings
    {
        /// <summary>
        /// No child is registered, so the record has only header fields.
        /// </summary>
        public PDCSettings(string token) : base(token)
        {
        }

        /// <summary>
        /// The object code and the header table share the name DORBEFEN_OPDC.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_OPDC"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPDC"; }
        }

        /// <summary>
        /// The code and name of the settings record, stored like every other Get/Set field.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Theme { get { return Get<string>(); } set { Set(value); } }
        public string U_Color { get { return Get<string>(); } set { Set(value); } }
        public string U_Language { get { return Get<string>(); } set { Set(value); } }
        public string U_ScrKeyboard { get { return Get<string>(); } set { Set(value); } }
        public string U_WMSSwitchBtn { get { return Get<string>(); } set { Set(value); } }
        public string U_DflSearch { get { return Get<string>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_MngBoard { get { return Get<string>(); } set { Set(value); } }
        public string U_PdcSetEn { get { return Get<string>(); } set { Set(value); } }
        public string U_PdcSettings { get { return Get<string>(); } set { Set(value); } }
        public string U_AutLftQty { get { return Get<string>(); } set { Set(value); } }
        public string U_Activity { get { return Get<string>(); } set { Set(value); } }
        public string U_ActType { get { return Get<string>(); } set { Set(value); } }
        public string U_PdcDefView { get { return Get<string>(); } set { Set(value); } }
        public string U_UserSettings { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Read as int, so it matches the integer ID declared on the interface.
        /// </summary>
        public int U_TaskListID { get { return Get<int>(); } set { Set(value); } }
        public string U_ShowDatePick { get { return Get<string>(); } set { Set(value); } }
        public string U_AttFromMOR { get { return Get<string>(); } set { Set(value); } }
        public string U_AttFromBOM { get { return Get<string>(); } set { Set(value); } }
        public string U_AttFromItD { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCMemo { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCLocalizations { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCSynchLines { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// The second integer field, read through Get&lt;int&gt;.
        /// </summary>
        public int U_DelayClDialog { get { return Get<int>(); } set { Set(value); } }
        public string U_PDCForceTare { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCShowAllTasks { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCReceiptMode { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCIssueMode { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCWeightRangeMode { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCConfirmEveryWeight { get { return Get<string>(); } set { Set(value); } }
        public string U_DisRscOccupWrng { get { return Get<string>(); } set { Set(value); } }
        public string U_MultipleResourcesView { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCAirM { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCDOb { get { return Get<string>(); } set { Set(value); } }
        public string U_PDCDfltWhsFromMO { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemDescriptionFunction { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// Last stored field. Each field keeps its place in the same order as the interface
        /// declaration.
        /// </summary>
        public string U_IssueReceiptFunction { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// A plain auto-property outside Get and Set. It holds the picked query's name for the
        /// screen on this instance only.
        /// </summary>
        public string QueryName { get; set; }
    }
}
