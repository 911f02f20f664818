using System.Linq;

namespace CylaLia.ProcessForce.API.Core.Factory
{
    public static partial class UdoFactoryClass
    {
        /// <summary>The object type whose API object is registered under the UDO code; null when none is.</summary>
        internal static ObjectTypes? ObjectTypeOfUdo(string udoCode)
        {
            foreach (var entry in Documents.OrderBy(p => p.Key))
            {
                var bean = CreateDocument(string.Empty, entry.Key) as UDOBean;
                if (bean != null && bean.UDOCode == udoCode)
                {
                    return entry.Key;
                }
            }
            return null;
        }
    }
}
