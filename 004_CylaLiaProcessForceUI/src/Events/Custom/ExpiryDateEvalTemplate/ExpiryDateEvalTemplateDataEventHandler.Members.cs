using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate
{
    internal partial class ExpiryDateEvalTemplateDataEventHandler
    {
        // The document object made by the add/update-before handlers, written back to the form
        // by the update-after handler.
        private IExpiryDateEvalTemplate bomUDO;
    }
}
