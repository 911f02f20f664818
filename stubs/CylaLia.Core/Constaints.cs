// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/GanttChart/GanttChartForm.cs hands the chart the licence (SLD) server's address).
using CylaLia.Core.Connection;

namespace CylaLia.Core
{
    public static class Constaints
    {
        private static string cachedSLDServer;

        /// <summary>The company's SLD server address, read once from the connected company; null before it is connected.</summary>
        public static string CachedSLDServer
        {
            get
            {
                if (cachedSLDServer == null && ConnectionHolder.Company != null)
                {
                    cachedSLDServer = ConnectionHolder.Company.SLDServer;
                }
                return cachedSLDServer;
            }
        }
    }
}
