using CylaLia.Core.Messages;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.MRPOrderRecomendations;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Tools.Validators
{
    internal partial class OrderRecommendationValidator
    {
    }
}
