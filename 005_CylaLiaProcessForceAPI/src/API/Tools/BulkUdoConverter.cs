using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>Loads the objects of one UDO type for a list of keys (each key once; keys not found are left out).</summary>
    public static class BulkUdoConverter
    {
        public static List<TBean> GetBulkObjects<TKey, TBean>(string token, ObjectTypes objectType, IEnumerable<TKey> keys) where TBean : class, IUDOBean
        {
            var result = new List<TBean>();
            var seen = new HashSet<TKey>();
            foreach (var key in keys)
            {
                if (!seen.Add(key))
                {
                    continue;
                }
                IUDOBean bean = UdoFactoryClass.CreateDocument(token, objectType);
                if (bean.GetByKey(key.ToString()) == 0)
                {
                    result.Add((TBean)bean);
                }
            }
            return result;
        }
    }
}
