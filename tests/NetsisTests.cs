/*
 * Checks which ERP connector PayrollManager builds for each ERP type, and what the connector
 * writes to and reads from a company database. Each test instance gets a fresh temporary folder
 * holding its own company.db, so tests share no data. Query reads the tables back over a separate
 * SQLite connection, which sees only what the connector has committed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using PayrollApp.Core;
using Xunit;

namespace PayrollApp.Core.Tests
{
    public class NetsisTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string dbname;
        private readonly List<IDisposable> opened = new List<IDisposable>();

        public NetsisTests()
        {
            Directory.CreateDirectory(folder);
            dbname = Path.Combine(folder, "company.db");
        }

        public void Dispose()
        {
            // Connectors are released before the delete, so that no open connection still holds
            // company.db when the folder and its file are removed.
            opened.ForEach(x => x.Dispose());
            Directory.Delete(folder, true);
        }

        private PayrollManager Manager(PayrollIntegrationErpType erpType)
        {
            // These tests never call the payroll service; what matters to them is ErpType and the
            // ErpInfo object, which names the company file.
            var settings = new PayrollIntegrationSetting { ServiceAdr = "http://127.0.0.1:1", ErpType = erpType };
            var manager = new PayrollManager(settings, new JObject { ["dbType"] = 0, ["dbname"] = dbname, ["ErpBranch"] = 0 });
            if (manager.ErpIntegrator is IntegratorForNetsis netsis)
                opened.Add(netsis);
            return manager;
        }

        private List<Dictionary<string, object>> Query(string sql)
        {
            var rows = new List<Dictionary<string, object>>();
            using (var connection = new SqliteConnection("Data Source=" + dbname))
            {
                connection.Open();
                using (var reader = new SqliteCommand(sql, connection).ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, object>();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.GetValue(i);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        private static ResponseIntegrationData Report(string periodId, params IntegrationData[] lines)
        {
            // Every report of these tests carries request id r1, project code P1 and ref code R1,
            // which the assertions below look for in the written rows.
            return new ResponseIntegrationData { requestId = "r1", periodId = periodId, ProjectCode = "P1", RefCode = "R1", IntegrationDatas = new List<IntegrationData>(lines) };
        }

        [Fact]
        public void ErpTypePicksTheConnector()
        {
            // ErpType selects the connector class, and a value that matches no ERP type, such as
            // 7, leaves ErpIntegrator null.
            Assert.IsType<IntegratorForNetsis>(Manager(PayrollIntegrationErpType.Netsis).ErpIntegrator);
            Assert.IsType<IntegratorForTiger>(Manager(PayrollIntegrationErpType.Tiger).ErpIntegrator);
            Assert.Null(Manager((PayrollIntegrationErpType)7).ErpIntegrator);
        }

        [Fact]
        public void OpensCompanyReadsProjeKoduAndReleases()
        {
            var netsis = (IntegratorForNetsis)Manager(PayrollIntegrationErpType.Netsis).ErpIntegrator;
            // A new company file gets one PARAM row with yedek11 'H', which reads as ProjeKodu
            // false.
            Assert.Equal(false, netsis.ErpParams["ProjeKodu"]);
            netsis.Dispose();
            // Once disposed, the connector answers a voucher lookup with null instead of a list.
            Assert.Null(netsis.isVoucherNoExist(new List<string> { "x" }));

            // With yedek11 set to 'E', a newly built connector reads ProjeKodu as true.
            Query("UPDATE PARAM SET yedek11 = 'E'");
            Assert.Equal(true, Manager(PayrollIntegrationErpType.Netsis).ErpIntegrator.ErpParams["ProjeKodu"]);
        }

        [Fact]
        public void PostsReportAsOneVoucherAndFindsIt()
        {
            var erp = Manager(PayrollIntegrationErpType.Netsis).ErpIntegrator;
            var result = erp.MakeIntegration(Report("2025/12",
                new IntegrationData { accountCode = "770", description = "Wages", debtAmount = 100.5 },
                new IntegrationData { accountCode = "335", description = "Net pay", creditAmount = 80 },
                new IntegrationData { accountCode = "360", description = "Tax", debtAmount = 5, creditAmount = 25.5 },
                new IntegrationData { accountCode = "999", description = "Nothing" }));

            Assert.True(result.IsSuccess, result.ExceptionMsg);
            var data = (JObject)result.Data;
            Assert.Equal("r1", (string)data["RequestID"]);
            Assert.Equal(12, (int)data["Ay_Kodu"]);
            Assert.Equal(result.voucherNo, (string)data["Guid"]);
            var fisno = (string)data["Fisno"];
            var voucher = Assert.Single(Query("SELECT * FROM MUHMAS"));
            Assert.Equal(result.voucherNo, voucher["GUID"]);
            Assert.Equal(fisno, voucher["MAS_FISNO"]);
            Assert.Equal("PayRoll", voucher["MASACIK1"]);
            Assert.Equal("r1", voucher["MASACIK2"]);
            Assert.Equal("2025-12-31", voucher["TARIH"]);

            var lines = Query("SELECT HS_KOD, BA, TUTAR, PROJE_KODU, REF_KODU FROM MUHFIS ORDER BY rowid");
            // All debit rows come first, then all credit rows, each group in the report's order:
            // 770 and 360 as B, then 335 and 360 as A, four rows in all.
            Assert.Equal(new[] { "770 B 100.5", "360 B 5", "335 A 80", "360 A 25.5" },
                lines.ConvertAll(x => $"{x["HS_KOD"]} {x["BA"]} {Convert.ToString(x["TUTAR"], System.Globalization.CultureInfo.InvariantCulture)}"));
            Assert.All(lines, x => Assert.Equal("P1R1", $"{x["PROJE_KODU"]}{x["REF_KODU"]}"));
            var extras = Query("SELECT MUHFISNO, BELGE_NO FROM MUHFISEK");
            Assert.Equal(4, extras.Count);
            // Each of the four rows gets one MUHFISEK row whose MUHFISNO and BELGE_NO both equal
            // the Fisno.
            Assert.All(extras, x => Assert.Equal(fisno + fisno, $"{x["MUHFISNO"]}{x["BELGE_NO"]}"));

            // The lookup takes voucher GUIDs and returns month and Fisno joined by a dash for
            // those it finds, e.g. 12-1 for the first December voucher in an empty company.
            // Unknown GUIDs are dropped, and when none is found the result is an empty list rather
            // than null.
            Assert.Equal(new List<string> { "12-" + fisno }, erp.isVoucherNoExist(new List<string> { result.voucherNo, "unknown" }));
            Assert.Empty(erp.isVoucherNoExist(new List<string> { "unknown" }));
        }

        [Fact]
        public void PeriodWithoutSlashFailsWithRequestId()
        {
            // A period code without a slash, such as 202603, makes the posting fail. The result's
            // Data still carries the request id and the message, and no voucher header is written.
            var result = Manager(PayrollIntegrationErpType.Netsis).ErpIntegrator.MakeIntegration(Report("202603", new IntegrationData { accountCode = "770", debtAmount = 1 }));

            Assert.False(result.IsSuccess);
            var data = (JObject)result.Data;
            Assert.Equal("r1", (string)data["RequestID"]);
            Assert.Equal(result.ExceptionMsg, (string)data["Exception"]);
            Assert.Empty(Query("SELECT * FROM MUHMAS"));
        }
    }
}
