/*
 * Outcome of an integration call: success flag, error text, payload and the voucher number
 * recorded for it.
 */
namespace PayrollApp.Core
{
    public class ErpIntegrationResult : IErpIntegratorResult
    {
        public bool IsSuccess { get; set; }
        public string ExceptionMsg { get; set; }
        public object Data { get; set; }
        public string voucherNo { get; set; }
    }
}
