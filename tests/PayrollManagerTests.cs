/*
 * Drives PayrollManager against the payroll service run inside the test process, one instance per
 * test on a free loopback port, with the demo user and the service's data.json. The tests cover
 * login, the branch, cost center and period lists, the report, and saving and checking a voucher
 * number. They also check how failures come out: a null result or false, plus a notice carrying
 * the HTTP status. Every notice lands in notes, so a test can count them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PayrollApp.Core;
using Xunit;
using Service = PayrollService.PayrollService;

namespace PayrollApp.Core.Tests
{
    public class PayrollManagerTests : IDisposable
    {
        private readonly Service service;
        private readonly string address;
        private readonly List<object> notes = new List<object>();

        public PayrollManagerTests()
        {
            // Port 0 lets the system pick a free port, which is read and then released so the
            // service can listen on it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The manager's address carries a /v1 base path while the service listens at the root.
            // The service tells calls apart by their last two path segments, so the base path does
            // not change the routing.
            address = $"http://127.0.0.1:{port}/v1";
            service = new Service($"http://127.0.0.1:{port}/", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
        }

        public void Dispose()
        {
            service.Dispose();
        }

        private PayrollManager Manager(string password)
        {
            // No ErpInfo is given, since these tests only talk to the payroll service.
            var manager = new PayrollManager(new PayrollIntegrationSetting { ServiceAdr = address, UserName = "demo", UserPwd = password }, null);
            manager.OnNotifyMe += notes.Add;
            return manager;
        }

        private PayrollManager LoggedIn(out Tenant tenant)
        {
            var manager = Manager("demo-pass");
            Assert.True(manager.LoginPayroll());
            tenant = manager.PayrolUserInfo.tenantList[0];
            return manager;
        }

        private static RequestForIntegration Request(string period, params string[] branchIds)
        {
            // Cumulating by cost center makes the report group lines by branch, account and
            // description only.
            var request = new RequestForIntegration { period = new PeriodDTO { code = period }, cumulateByCostCenter = true };
            request.branchIdList.AddRange(branchIds);
            return request;
        }

        [Fact]
        public void LoginChecksThePassword()
        {
            var manager = Manager("wrong");
            // A wrong password gives false, leaves PayrolUserInfo null and raises exactly one
            // notice, which holds the request info and status 401.
            Assert.False(manager.LoginPayroll());
            Assert.Null(manager.PayrolUserInfo);
            var log = (string)Assert.Single(notes);
            Assert.Contains("Request Info", log);
            Assert.Contains("\"statusCode\":401", log);

            // The same manager logs in once its setting's password is changed, so the password is
            // read at each login.
            manager.IntegrationSetting.UserPwd = "demo-pass";
            Assert.True(manager.LoginPayroll());
            Assert.Equal(new[] { "t1", "t2" }, manager.PayrolUserInfo.tenantList.Select(x => x.tenantId));
        }

        [Fact]
        public void ListsBranches()
        {
            var manager = LoggedIn(out var tenant);
            // Info joins code and name with a backslash between spaces.
            Assert.Equal(new[] { "01 \\ Istanbul", "02 \\ Ankara", "03 \\ Izmir" }, manager.GetBranchList(tenant).Select(x => x.Info));
        }

        [Fact]
        public void ListsCostCentersWithTheirBranches()
        {
            var manager = LoggedIn(out var tenant);
            var costCenters = manager.GetCostCenterList(tenant);
            Assert.Equal(new[] { "100 \\ Production", "200 \\ Administration" }, costCenters.Select(x => x.Info));
            Assert.Equal(new[] { "01", "02", "03" }, costCenters[1].branchDtoList.Select(x => x.code));
        }

        [Fact]
        public void ListsPeriods()
        {
            var manager = LoggedIn(out var tenant);
            Assert.Equal(new[] { "2026/01", "2026/02" }, manager.GetPeriodList(tenant).Select(x => x.code));
        }

        [Fact]
        public void FetchesReportOfPeriodAndBranches()
        {
            var manager = LoggedIn(out var tenant);
            // Branches b1 and b2 of period 2026/01, cumulated by cost center, give three lines per
            // branch.
            var report = manager.GetCostCenterDistributionReportForIntegration(tenant, Request("2026/01", "b1", "b2"));

            Assert.Equal("2026/01", report.periodId);
            Assert.True(Guid.TryParse(report.requestId, out _));
            // Each branch balances: for 01, 14000.25 = 10500.25 + 3500; for 02, 8000.5 = 6000.5 +
            // 2000. Invariant formatting keeps the decimal point a dot in any culture.
            Assert.Equal(new[]
            {
                "01 770.01 Gross wages 14000.25 0", "01 335.01 Net wages payable 0 10500.25", "01 360.01 Income tax payable 0 3500",
                "02 770.01 Gross wages 8000.5 0", "02 335.01 Net wages payable 0 6000.5", "02 360.01 Income tax payable 0 2000"
            }, report.IntegrationDatas.Select(x => FormattableString.Invariant($"{x.branchCode} {x.accountCode} {x.description} {x.debtAmount} {x.creditAmount}")));
        }

        [Fact]
        public void SavesVoucherNoAndChecksIt()
        {
            var manager = LoggedIn(out var tenant);
            var request = Request("2026/02");
            var report = manager.GetCostCenterDistributionReportForIntegration(tenant, request);
            // Fetching the report records the request, but the check lists only requests with a
            // saved voucher number, so it is empty before the save.
            Assert.Empty(manager.CheckCostCenterDistributionReportForIntegration(tenant, request));

            // A voucher number with an ampersand and a space has to survive being sent in the
            // query string; the check then returns it unchanged.
            manager.SaveCostCenterDistributionReportForIntegration(tenant, report.requestId, "A&B 1");
            var saved = Assert.Single(manager.CheckCostCenterDistributionReportForIntegration(tenant, request));
            Assert.Equal(new[] { report.requestId, "2026/02", "A&B 1" }, new[] { saved.requestId, saved.periodId, saved.voucherNo });
            Assert.Empty(notes);

            // An unknown request id gets 404 from the service, which shows only as a notice.
            manager.SaveCostCenterDistributionReportForIntegration(tenant, "unknown", "1");
            Assert.Contains("\"statusCode\":404", (string)Assert.Single(notes));
        }

        [Fact]
        public void CallsWithoutSessionOrRefusedReturnNull()
        {
            var manager = Manager("demo-pass");
            var tenant = new Tenant { tenantId = "t1" };
            // Without a login, calls give null and raise no notice.
            Assert.Null(manager.GetBranchList(tenant));
            Assert.Null(manager.CheckCostCenterDistributionReportForIntegration(tenant, Request("2026/01")));
            Assert.Empty(notes);

            Assert.True(manager.LoginPayroll());
            var other = new Tenant { tenantId = "t3" };
            // A tenant the user does not belong to is refused with 401: each call gives null and
            // one notice.
            Assert.Null(manager.GetPeriodList(other));
            Assert.Null(manager.GetCostCenterDistributionReportForIntegration(other, Request("2026/01")));
            Assert.Equal(2, notes.Count);
            Assert.All(notes, x => Assert.Contains("\"statusCode\":401", (string)x));
        }

        [Fact]
        public void ReportParserTakesEveryObjectWithTheKeyInnermostFirst()
        {
            // The parser collects every object holding the key at any depth under
            // costCenterDistributionReport, inner ones before outer. That gives the array line
            // with 02, then the enclosing object with 01; the object with only accountCode is
            // skipped.
            var parsed = new JsonToCostCenterDistributionReport<IntegrationData>(
                "{\"costCenterDistributionReport\":{\"lines\":[{\"branchCode\":\"02\",\"creditAmount\":2},{\"accountCode\":\"9\"}],\"branchCode\":\"01\"}}",
                "branchCode");
            Assert.Equal(new[] { "02", "01" }, parsed.ObjectList.Select(x => x.branchCode));
            // Without costCenterDistributionReport the parser throws NullReferenceException. An
            // amount that is not a number, such as "x", makes Newtonsoft throw a JsonException.
            Assert.Throws<NullReferenceException>(() => new JsonToCostCenterDistributionReport<IntegrationData>("{}", "branchCode"));
            Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => new JsonToCostCenterDistributionReport<IntegrationData>(
                "{\"costCenterDistributionReport\":[{\"branchCode\":\"02\",\"creditAmount\":2},{\"branchCode\":\"03\",\"debtAmount\":\"x\"}]}", "branchCode"));
        }
    }
}
