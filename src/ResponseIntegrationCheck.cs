/*
 * Integration check response: requestId plus id, period, voucher number and loosely typed branch
 * and cost center id lists.
 */
using System;
using System.Collections.Generic;

namespace PayrollApp.Core
{
    public class ResponseIntegrationCheck : ResponseResult
    {

        public string id { get; set; }
        public string periodId { get; set; }
        public string voucherNo { get; set; }
        public List<Object> branchIdList { get; set; }
        public List<Object> costCenterIdList { get; set; }
    }
}
