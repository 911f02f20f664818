/*
 * Contract for updating an SAP UI form, given the form and its extended form type, which reports
 * the outcome as a bool.
 */
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.FormUpdater.Engine
{
    internal interface IFormUpdater
    {
        bool UpdateForm(Form form, string formTypeEx);
    }
}
