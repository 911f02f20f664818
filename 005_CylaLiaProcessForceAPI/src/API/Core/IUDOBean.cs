namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// A user-defined object (header and child rows) read and written through its general service.
    /// The methods return 0 on success; on failure ErrorDescription tells why.
    /// </summary>
    public interface IUDOBean
    {
        string ErrorDescription { get; }
        /// <summary>The connection token the object reads and writes through.</summary>
        string Token { get; }
        int GetByKey(string key);
        int GetByKey(int docEntry);
        int Add();
        int Update();
        int Delete();
        bool CanDelete();
        void Clean();
    }
}
