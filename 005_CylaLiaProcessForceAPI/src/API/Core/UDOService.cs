/*
 * Wraps the general service of one UDO, fetched from the company connection of a token, and passes
 * add, get, update and delete straight to it. A caller gets an empty data object from NewData or a
 * key object from NewParams, fills it, and hands it to the matching call.
 */
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// The general service of one UDO, as the company of the token hands it out.
    /// </summary>
    internal class UDOService
    {
        private readonly GeneralService service;

        public UDOService(string token, string udoCode)
        {
            // The service is looked up once here, so every later call uses the company the token
            // gave at construction.
            service = ConnectionHolder.GetCompany(token).GetCompanyService().GetGeneralService(udoCode);
        }

        public GeneralData NewData()
        {
            return (GeneralData)service.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
        }

        public GeneralDataParams NewParams(string keyName, object key)
        {
            var parameters = (GeneralDataParams)service.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
            // Each call makes a fresh params object with only the property named keyName set to
            // key.
            parameters.SetProperty(keyName, key);
            return parameters;
        }

        public GeneralData GetByParams(GeneralDataParams parameters)
        {
            return service.GetByParams(parameters);
        }

        public GeneralDataParams Add(GeneralData data)
        {
            return service.Add(data);
        }

        public void Update(GeneralData data)
        {
            service.Update(data);
        }

        public void Delete(GeneralDataParams parameters)
        {
            service.Delete(parameters);
        }
    }
}
