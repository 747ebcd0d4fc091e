/*
 * Integration payload: the period, project and reference codes, and the account rows that
 * IntegratorForNetsis turns into voucher lines.
 */
using System;
using System.Collections.Generic;

namespace PayrollApp.Core
{
    public class ResponseIntegrationData : ResponseResult
    {
        /// <summary>
        /// IntegratorForNetsis splits this on '/' as year/month.
        /// </summary>
        public string periodId { get; set; }
        public string ProjectCode { get; set; }
        public string RefCode { get; set; }
        public List<IntegrationData> IntegrationDatas { get; set; }


    }

    public class IntegrationData
    {
        public string branchCode { get; set; }
        public Int64 date { get; set; }
        public string accountCode { get; set; }
        public string description { get; set; }
        /// <summary>
        /// A row becomes a debit line when debtAmount &gt; 0 and a credit line when creditAmount
        /// &gt; 0, or both.
        /// </summary>
        public double debtAmount { get; set; }
        public double creditAmount { get; set; }
        public string costCenterCode { get; set; }
    }
}
