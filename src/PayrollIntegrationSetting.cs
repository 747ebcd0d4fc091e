/*
 * Connection settings: service address, user name and password, and which ERP type to use.
 */
namespace PayrollApp.Core
{
    public class PayrollIntegrationSetting
    {
        public string ServiceAdr { get; set; }
        public string UserName { get; set; }
        public string UserPwd { get; set; }

        public PayrollIntegrationErpType ErpType { get; set; }
    }
}
