/*
 * Integrator with the same contract as the Netsis one. The constructor stores ErpInfo. ErpParams
 * stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace PayrollApp.Core
{
    public class IntegratorForTiger : IErpIntegrator, IDisposable
    {
        public object ErpInfo
        {
            get;
            set;
        }
        public Dictionary<string, object> ErpParams
        {
            get;
            set;
        }
        public IErpIntegratorResult MakeIntegration(ResponseIntegrationData ResponseIntegrationData)
        {
            throw new NotImplementedException();
        }
        public List<string> isVoucherNoExist(List<string> VoucherNoList)
        {
            return null;
        }
        public void Dispose()
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Takes the login data as a plain object and keeps it as given.
        /// </summary>
        public IntegratorForTiger(object ErpInfo)
        {
            this.ErpInfo = ErpInfo;
        }
    }
}
