/*
 * Runs one payroll posting from the command line. It reads a JSON settings file and logs in to the
 * payroll service. It prints the first tenant's branches, cost centers and periods, then picks a
 * period by the second argument's code, or else the last one listed. Before posting, it asks the
 * service for voucher numbers already saved for that period and those branches, and asks the ERP
 * whether they exist. Only when none exists does it fetch the report, post it as a voucher and
 * store the voucher number back under the report's request id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PayrollApp.Core;

namespace PayrollApp.Example
{
    /// <summary>
    /// A caller's part, from login to a saved voucher: Example.exe settings.json [period code].
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string settings = File.ReadAllText(args[0]);
            // The same settings text feeds both arguments: its ErpInfo object goes to the manager
            // as it stands, while the whole text is deserialized into the integration setting.
            var erpInfo = (JObject)JObject.Parse(settings)["ErpInfo"];
            using (var manager = new PayrollManager(JsonSerializer<PayrollIntegrationSetting>.DeSerialize(settings), erpInfo))
            {
                // The finally runs on every exit, the early returns included, and disposes the ERP
                // connector when it is disposable, before the using disposes the manager.
                try
                {
                    manager.OnNotifyMe += data => Console.WriteLine("Notice: " + data);
                    if (!manager.LoginPayroll())
                    {
                        Console.WriteLine("Login to the payroll service failed.");
                        return 1;
                    }
                    // Only the first tenant of the login is used for the rest of the run.
                    var tenant = manager.PayrolUserInfo.tenantList[0];
                    Console.WriteLine("Tenant: " + tenant.name);
                    var branches = manager.GetBranchList(tenant);
                    branches.ForEach(x => Console.WriteLine("Branch: " + x.Info));
                    manager.GetCostCenterList(tenant).ForEach(x => Console.WriteLine("Cost center: " + x.Info));
                    var periods = manager.GetPeriodList(tenant);
                    periods.ForEach(x => Console.WriteLine("Period: " + x.code));
                    // With a code argument the period must match it exactly, e.g. 2026/01; without
                    // one the last listed period is taken. Either way a null here leads to the
                    // message below and exit code 1.
                    var period = args.Length > 1 ? periods.FirstOrDefault(x => x.code == args[1]) : periods.LastOrDefault();
                    if (period == null)
                    {
                        Console.WriteLine("No period has the code " + (args.Length > 1 ? args[1] : "") + ".");
                        return 1;
                    }

                    var request = new RequestForIntegration { period = period };
                    // The request covers every branch of the tenant.
                    request.branchIdList.AddRange(branches.Select(x => x.id));
                    var voucherNos = manager.CheckCostCenterDistributionReportForIntegration(tenant, request).Select(x => x.voucherNo).ToList();
                    // The ERP is only asked when the service knows some voucher number. A period
                    // that is already posted ends the run with 0, so running the program twice
                    // does not post it twice.
                    var existing = voucherNos.Count > 0 ? manager.ErpIntegrator.isVoucherNoExist(voucherNos) : new List<string>();
                    if (existing.HasItems())
                    {
                        Console.WriteLine($"Period {period.code} is already posted as voucher {string.Join(", ", existing)}.");
                        return 0;
                    }

                    var report = manager.GetCostCenterDistributionReportForIntegration(tenant, request);
                    report.IntegrationDatas.ForEach(x => Console.WriteLine($"Line: {x.branchCode} {x.costCenterCode} {x.accountCode} {x.description} debt {x.debtAmount} credit {x.creditAmount}"));
                    var result = manager.ErpIntegrator.MakeIntegration(report);
                    Console.WriteLine(result.Data);
                    if (!result.IsSuccess)
                        return 1;
                    // Storing the voucher number under the report's request id is what lets the
                    // check before posting find it on a later run; it happens only after a
                    // successful posting.
                    manager.SaveCostCenterDistributionReportForIntegration(tenant, report.requestId, result.voucherNo);
                    Console.WriteLine("Saved voucher " + result.voucherNo + " for request " + report.requestId + ".");
                    return 0;
                }
                finally
                {
                    (manager.ErpIntegrator as IDisposable)?.Dispose();
                }
            }
        }
    }
}
