/*
 * Defines the contract between the payroll side and an ERP backend. A callback delegate carries
 * arbitrary objects to listeners. An integrator posts fetched integration data, reports which
 * voucher numbers already exist and returns a result with success flag, error text and voucher
 * number. An enum selects the backend.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace PayrollApp.Core
{
    public delegate void NotifyMe(object data);
    public interface IErpIntegrator
    {
        object ErpInfo { get; set; }               
        IErpIntegratorResult MakeIntegration(ResponseIntegrationData ResponseIntegrationData);
        List<string> isVoucherNoExist(List<string> VoucherNoList);
        Dictionary<string,object> ErpParams { get; set; }
    }
    public interface IErpIntegratorResult
    {
        bool IsSuccess { get; set; }
        string ExceptionMsg { get; set; }
        object Data { get; set; }
        string voucherNo { get; set; }
    }    
    
    
    
    public enum PayrollIntegrationErpType 
    {
        /// <summary>
        /// These explicit values are what PayrollManager.CreateErpIntegrator switches on; any other
        /// value yields no integrator.
        /// </summary>
        Tiger=0,Netsis=1
    }


}
