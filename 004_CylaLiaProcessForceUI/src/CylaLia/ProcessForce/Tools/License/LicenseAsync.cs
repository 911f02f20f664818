/*
 * Checks how many days remain on the company licence and warns the user when expiry is near.
 * ShowDaysLeftOfPFLicense starts InnerDaysLeft with a 15-second cancellation token and returns
 * without awaiting it. InnerDaysLeft queries the configured licence server with the company's
 * licence details, parses the day count and shows a message box or a status-bar warning. Failures
 * are written to the event log instead of being thrown.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Licencing;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Configuration;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.License.Client.Models;

namespace CylaLia.ProcessForce.Tools.License
{
    public class LicenseAsync
    {

        public void ShowDaysLeftOfPFLicense()
        {
          CancellationTokenSource cts = new CancellationTokenSource();


            try
            {
              // After 15 seconds the token cancels the pending GET in InnerDaysLeft, whose own
              // catch logs the cancellation.
              cts.CancelAfter(15000);
              
                // The returned task is not awaited, so this method returns at once while the
                // request runs on.
                Task t = InnerDaysLeft(cts.Token);


            }
            catch (Exception e)
            {
              CylaLia.Core.Exceptions.ExceptionHandler.RegisterMessageInEventLog(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DaysLeftCancel", e.Message));
            }
        
            cts = null;
        }


        private async Task InnerDaysLeft(CancellationToken ct)
        {
            // Server address and port come from the configuration entry keyed by an empty string.
            string server = ConfigurationHolder.Configuration[string.Empty].LicenseServerAddress;
            string port = ConfigurationHolder.Configuration[string.Empty].LicenseServerPort;
            LicenseInfo licenseInfo = LicenceManager.CompanyLicenceInfo;
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                try
                {
                    Uri request = new Uri(new Uri("http://"+ server + ":"+port), string.Format("api/Licenses/DaysLeft?licenceUid={0}&installNo={1}&companyLocalizationCode={2}&sapVersion={3}", licenseInfo.LicenseUid, licenseInfo.InstallationNumber , licenseInfo.LocalizationCode , licenseInfo.SAPVersion));

                    var response  = await httpClient.GetAsync(request,ct);

                    // EnsureSuccessStatusCode throws for non-2xx replies, which the catch below
                    // logs, so this branch sees only 2xx codes other than 200.
                    if (response.EnsureSuccessStatusCode().StatusCode != System.Net.HttpStatusCode.OK)
                    {
                      CylaLia.Core.Exceptions.ExceptionHandler.RegisterMessageInEventLog(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DaysLeftCancel", "Http response timeout"));
                    }

                    // The body is read synchronously and must be a bare JSON integer.
                    int result = JsonConvert.DeserializeObject<int>(response.Content.ReadAsStringAsync().Result);


                    // For example, 12 days shows a message box and 45 a short status-bar warning,
                    // while 120 or a negative count shows nothing.
                    if (result <= 30 && result >= 0)
                    {
                        ConnectionHolder.Application.MessageBox(string.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DaysLeftLicense"), result.ToString()));
                    }
                    else if (result <= 90 && result >= 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(string.Format(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DaysLeftLicense"), result.ToString()),SAPbouiCOM.BoMessageTime.bmt_Short,SAPbouiCOM.BoStatusBarMessageType.smt_Warning );
                    }


                }
                catch (Exception e)
                {
                  CylaLia.Core.Exceptions.ExceptionHandler.RegisterMessageInEventLog(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DaysLeftCancel", e.Message));

                }
            }
        }

    }
}
