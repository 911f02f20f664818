// Stand-in for the ERP client's UI API (SAPbouiCOM).
namespace SAPbouiCOM
{
    /// <summary>
    /// The client runs the UI API's calls one at a time (COM calls from other threads wait for its
    /// UI thread). Add-on code that fills a form from worker threads (the manufacturing order
    /// screen's user field tasks add items and grid columns while the screen reads them) takes
    /// this lock where the stand-in changes a form's items or a grid's or data table's columns.
    /// </summary>
    internal static class ClientCalls
    {
        internal static readonly object Lock = new object();
    }
}
