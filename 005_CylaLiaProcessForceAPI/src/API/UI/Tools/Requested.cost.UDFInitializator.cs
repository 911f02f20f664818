using CylaLia.Core.UI.Disposable.Form;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    public static partial class UDFInitializator
    {
        /// <summary>The same for a form held in its disposable wrapper.</summary>
        public static void InitializeUserFields(IUDOBean udo, DisposableForm form)
        {
            Form sapForm = form;
            InitializeUserFields(udo, ref sapForm);
        }
    }
}
