using CylaLia.ProcessForce.API.Core;

// The callers import API.Documents and name the reason alone.
namespace CylaLia.ProcessForce.API.Documents
{
    /// <summary>Down time reason (UDO and header DORBEFEN_ODTRS).</summary>
    public interface IDownTimeReason : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ReasonGroup { get; set; }
        string U_Remarks { get; set; }

        /// <summary>The name of the reason group, shown beside its code; not stored.</summary>
        string GroupName { get; set; }
    }

    [UDOObject(ObjectTypes.DownTimeReason, ObjectTypes.DORBEFEN_DTReasonCode)]
    public class DownTimeReason : UDOBean, IDownTimeReason
    {
        public DownTimeReason(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_DTReasonCodes"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ODTRS"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonGroup { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string GroupName { get; set; }
    }
}
