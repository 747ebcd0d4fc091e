/*
 * Integration request naming the branches, cost centers and period to include, and whether to
 * cumulate by branch or cost center.
 */
using System;
using System.Collections.Generic;

namespace PayrollApp.Core
{
    public class RequestForIntegration
    {
        public List<string> branchIdList { get; set; }
        public List<string> costCenterIdList { get; set; }
        public Boolean cumulateByBranch { get; set; }
        public Boolean cumulateByCostCenter { get; set; }
        public PeriodDTO period { get; set; }
        public ReportItemMap reportItemMap { get; set; }

        /// <summary>
        /// Both id lists start empty rather than null, so Add works on a new instance.
        /// </summary>
        public RequestForIntegration()
        {
            branchIdList = new List<string>();
            costCenterIdList = new List<string>();
        }
    }
}
