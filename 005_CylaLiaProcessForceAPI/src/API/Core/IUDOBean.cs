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
        /// <summary>The record as the given instance of its change log holds it.</summary>
        int GetByKey(string key, int instance);
        int Add();
        int Update();
        int Delete();
        bool CanDelete();
        void Clean();
    }
}
