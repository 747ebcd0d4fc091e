/*
 * Acts as the client for the payroll REST service and holds the ERP integrator chosen from the
 * settings. The constructor stores the settings, takes the base address from ServiceAdr and builds
 * the integrator. LoginPayroll must succeed first: it stores the user info whose accessToken every
 * later call sends as a header, together with the tenant's id. Each call builds its own RestClient
 * with a 60-minute timeout. Deserialized results are returned on success; on HTTP failure
 * OnNotifyMe receives the request/response log info and the method returns null. Without a login
 * the method returns null with no request and no notification.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace PayrollApp.Core
{
    public class PayrollManager : IDisposable
    {
        /// <summary>
        /// The constructor replaces this default with IntegrationSetting.ServiceAdr. The URL
        /// properties below read BaseUrl on every access, so changing it afterwards redirects all
        /// later calls.
        /// </summary>
        public String BaseUrl= "https://payrollservice.example/v1";

        /// <summary>
        /// Listeners receive either REST log info from failed calls or the ErpInfo object, so
        /// handlers must accept both shapes.
        /// </summary>
        public event NotifyMe OnNotifyMe;
        private string PayrolLoginUrl { get { return this.BaseUrl + "/hrMobile/login"; } }
        private string BranchListUrl { get { return this.BaseUrl + "/organization/getBranchBaseList"; } }
        private string CostCenterListUrl { get { return this.BaseUrl + "/organization/getCostCenterList"; } }
        private string PeriodListUrl { get { return this.BaseUrl + "/period/getPeriodList"; } }
        private string CheckCostCenterDistributionReportForIntegrationUrl { get { return this.BaseUrl + "/payment/checkCostCenterDistributionReportForIntegration"; } }
        private string GetCostCenterDistributionReportForIntegrationUrl { get { return this.BaseUrl + "/payment/getCostCenterDistributionReportForIntegration"; } }
        private string SaveCostCenterDistributionReportForIntegrationUrl { get { return this.BaseUrl + "/payment/saveCostCenterDistributionReportForIntegration"; } }
        public PayrolUserInfo PayrolUserInfo { get; set; }
        public PayrollIntegrationSetting IntegrationSetting { get; set; }
        public Newtonsoft.Json.Linq.JObject ErpInfo { get; set; }
        public IErpIntegrator ErpIntegrator { get;  }              
        public PayrollManager(PayrollIntegrationSetting IntegrationSetting, Newtonsoft.Json.Linq.JObject ErpInfo)
        {
            // This is process-wide: it sets the allowed protocols for every ServicePointManager
            // connection in the application, not just this instance.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            this.IntegrationSetting = IntegrationSetting;
            // IntegrationSetting must be non-null here, or construction throws.
            this.BaseUrl = this.IntegrationSetting.ServiceAdr;
            this.ErpInfo = ErpInfo;
            this.ErpIntegrator = this.CreateErpIntegrator();
        }
        public bool LoginPayroll()
        {
            try
            {
                // Cleared first so a failed or throwing login leaves no earlier token behind;
                // every other call then short-circuits to null.
                this.PayrolUserInfo = null;
                var client = new RestClient(PayrolLoginUrl);
                client.Timeout = UtiliyExtentions.ConvertMinutesToMilliseconds(60);
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                LoginRequestObject aLoginRequestObject = new LoginRequestObject() { userName = this.IntegrationSetting.UserName, password = this.IntegrationSetting.UserPwd };
                request.AddJsonBody(aLoginRequestObject);


                IRestResponse response = client.Execute(request);
                if (response.IsSuccessful())
                {
                    // The accessToken in this object authenticates all later requests.
                    this.PayrolUserInfo = JsonSerializer<PayrolUserInfo>.DeSerialize(response.Content);
                    
                }
                else
                {                    
                    // An HTTP failure is only reported through the event; PayrolUserInfo stays
                    // null.
                    OnNotifyMe?.Invoke(UtiliyExtentions.RestLogInfo(client, request, response));
                }        
                return this.PayrolUserInfo.isAssigned();
            }
            catch (Exception)
            {                
                this.PayrolUserInfo = null;
                return this.PayrolUserInfo.isAssigned();
            }  

        }
        public List<BranchDTO> GetBranchList(Tenant aTenant)
        {

            // A null result means either "not logged in" or "HTTP failure"; only the latter raises
            // OnNotifyMe.
            if (this.PayrolUserInfo.isAssigned())
            {
                var client = new RestClient(BranchListUrl);
                client.Timeout = UtiliyExtentions.ConvertMinutesToMilliseconds(60);
                var request = new RestRequest(Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("access_token", this.PayrolUserInfo.accessToken);
                // aTenant must be non-null; its tenantId scopes the query on the service side.
                request.AddHeader("tenantId", aTenant.tenantId);
                IRestResponse response = client.Execute(request);
                if (response.IsSuccessful())
                {
                    return JsonSerializer<List<BranchDTO>>.DeSerialize(response.Content);
                }
                else
                {
                    OnNotifyMe?.Invoke(UtiliyExtentions.RestLogInfo(client, request, response));
                    return null;
                }
            }
            else
                return null;

        }
        public List<CostCenterDTO> GetCostCenterList(Tenant aTenant)
        {

            // Same pattern as GetBranchList; only the endpoint and the result type differ.
            if (this.PayrolUserInfo.isAssigned())
            {
                var client = new RestClient(CostCenterListUrl);
                client.Timeout = UtiliyExtentions.ConvertMinutesToMilliseconds(60);
                var request = new RestRequest(Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("access_token", this.PayrolUserInfo.accessToken);
                request.AddHeader("tenantId", aTenant.tenantId);
                IRestResponse response = client.Execute(request);
                if (response.IsSuccessful())
                {
                    return JsonSerializer<List<CostCenterDTO>>.DeSerialize(response.Content);
                }
                else
                {
                    OnNotifyMe?.Invoke(UtiliyExtentions.RestLogInfo(client, request, response));
                    return null;
                }
            }
            else
                return null;

        }
        public List<PeriodDTO> GetPeriodList(Tenant aTenant)
        {

            // Same pattern as GetBranchList, returning the period list.
            if (this.PayrolUserInfo.isAssigned())
            {
                var client = new RestClient(PeriodListUrl);
                client.Timeout = UtiliyExtentions.ConvertMinutesToMilliseconds(60);
                var request = new RestRequest(Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("access_token", this.PayrolUserInfo.accessToken);
                request.AddHeader("tenantId", aTenant.tenantId);
                IRestResponse response = client.Execute(request);
                if (response.IsSuccessful())
                {
                    return JsonSerializer<List<PeriodDTO>>.DeSerialize(response.Content);
                }
                else
                {
                    OnNotifyMe?.Invoke(UtiliyExtentions.RestLogInfo(client, request, response));
                    return null;
                }
            }
            else
                return null;

        }
        public List<ResponseIntegrationCheck> CheckCostCenterDistributionReportForIntegration(Tenant aTenant,RequestForIntegration aRequestForIntegration)
        {

            // Unlike the list calls, this POST carries aRequestForIntegration as the JSON body.
            if (this.PayrolUserInfo.isAssigned())
            {
                var client = new RestClient(CheckCostCenterDistributionReportForIntegrationUrl);
                client.Timeout = UtiliyExtentions.ConvertMinutesToMilliseconds(60);
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("access_token", this.PayrolUserInfo.accessToken);
                request.AddHeader("tenantId", aTenant.tenantId);
                request.AddJsonBody(aRequestForIntegration);

                IRestResponse response = client.Execute(request);
                if (response.IsSuccessful())
                {
                    return JsonSerializer<List<ResponseIntegrationCheck>>.DeSerialize(response.Content);
                }
                else
                {
                    OnNotifyMe?.Invoke(UtiliyExtentions.RestLogInfo(client, request, response));
                    return null;
                }
            }
            else
                return null;

        }
        public ResponseIntegrationData GetCostCenterDistributionReportForIntegration(Tenant aTenant, RequestForIntegration aRequestForIntegration)
        {

            if (this.PayrolUserInfo.isAssigned())
            {

                var client = new RestClient(GetCostCenterDistributionReportForIntegrationUrl);
                client.Timeout = UtiliyExtentions.ConvertMinutesToMilliseconds(60);
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("access_token", this.PayrolUserInfo.accessToken);
                request.AddHeader("tenantId", aTenant.tenantId);
                request.AddJsonBody(aRequestForIntegration);
                IRestResponse response = client.Execute(request);
                if (response.IsSuccessful())
                {
                    ResponseIntegrationData aResponseIntegrationData = new ResponseIntegrationData();
                    // periodId comes from the caller's request (period.code), not from the
                    // response, so aRequestForIntegration.period must be set.
                    aResponseIntegrationData.periodId = aRequestForIntegration.period.code;
                    // The response body is read twice: once as a JObject only to extract the
                    // top-level requestId, then again below to build the report rows.
                    Newtonsoft.Json.Linq.JObject aJObject = Newtonsoft.Json.Linq.JObject.Parse(response.Content);
                    Newtonsoft.Json.Linq.JToken aJToken = aJObject["requestId"];
                    aResponseIntegrationData.requestId = aJToken.Value<string>();

                    // JsonToCostCenterDistributionReport parses the same raw content. Its
                    // ObjectList becomes the IntegrationDatas that are later handed to
                    // IErpIntegrator.MakeIntegration.
                    JsonToCostCenterDistributionReport<IntegrationData> aJsonToCostCenterDistributionReport = new JsonToCostCenterDistributionReport<IntegrationData>(response.Content, "branchCode");
                    aResponseIntegrationData.IntegrationDatas = aJsonToCostCenterDistributionReport.ObjectList;
                    return aResponseIntegrationData;
                }
                else
                {

                    OnNotifyMe?.Invoke(UtiliyExtentions.RestLogInfo(client, request, response));
                    return null;
                }
            }
            else
                return null;

        }
        public void SaveCostCenterDistributionReportForIntegration(Tenant aTenant, string RequestID,string voucherNo)
        {

            if (this.PayrolUserInfo.isAssigned())
            {
                // Both values travel in the query string and are URL-encoded, so characters such
                // as '&' or spaces in a voucher number cannot split the parameters. The POST
                // itself has no body.
                string url = $"{this.SaveCostCenterDistributionReportForIntegrationUrl}?requestId={System.Web.HttpUtility.UrlEncode(RequestID)}&voucherNo={System.Web.HttpUtility.UrlEncode(voucherNo)}";

                var client = new RestClient(url);
                client.Timeout = UtiliyExtentions.ConvertMinutesToMilliseconds(60);
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("access_token", this.PayrolUserInfo.accessToken);
                request.AddHeader("tenantId", aTenant.tenantId);
                IRestResponse response = client.Execute(request);
                // The method returns nothing, so callers cannot tell success from failure;
                // failures are visible only through OnNotifyMe.
                if (response.IsSuccessful())
                {
                  
                }
                else
                {
                    OnNotifyMe?.Invoke(UtiliyExtentions.RestLogInfo(client, request, response));
                }
            }

        }


        /// <summary>
        /// The Tiger and Netsis integrators both receive the same ErpInfo JObject. Any other
        /// ErpType leaves ErpIntegrator null, and since the property has no setter it stays null
        /// for this instance.
        /// </summary>
        private IErpIntegrator CreateErpIntegrator()
        {
            IErpIntegrator aErpIntegrator;
            switch (this.IntegrationSetting.ErpType)
            {
                case PayrollIntegrationErpType.Tiger:
                    aErpIntegrator = new IntegratorForTiger(this.ErpInfo);
                    break;
                case PayrollIntegrationErpType.Netsis:
                    aErpIntegrator = new IntegratorForNetsis(this.ErpInfo);
                    break;                
                default:
                    aErpIntegrator = null;
                    break;
            }
            
            // Publishes the ERP connection info itself, not a log string, to any subscribers
            // attached at this point.
            OnNotifyMe?.Invoke(this.ErpInfo);
            return aErpIntegrator;
        }

        /// <summary>
        /// Nothing to release: RestClient instances are local to each call, and no field holds a
        /// disposable resource.
        /// </summary>
        public void Dispose()
        {
        }
    }
   
}
