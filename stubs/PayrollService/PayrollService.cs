// Stand-in for the payroll web service that PayrollManager calls, which is not to be had here: the
// seven URLs that it builds from ServiceAdr, served by HttpListener on 127.0.0.1, with the users,
// tenants and payroll entries of a JSON file (data.json beside it). Reports are computed from the
// entries; requests and saved voucher numbers are kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PayrollService
{
    public class PayrollService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JObject data;
        private readonly Dictionary<string, JToken> usersByToken = new Dictionary<string, JToken>();
        private readonly Dictionary<string, JObject> requests = new Dictionary<string, JObject>();

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            using (new PayrollService(prefix, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")))
            {
                Console.WriteLine("Payroll service stand-in listening on " + prefix + " (Ctrl+C stops it)");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public PayrollService(string prefix, string dataFile)
        {
            if (new Uri(prefix).Host != "127.0.0.1")
                throw new ArgumentException("The stand-in listens on 127.0.0.1 only.");
            data = JObject.Parse(File.ReadAllText(dataFile));
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                JToken body = null;
                int status;
                try
                {
                    string text = new StreamReader(context.Request.InputStream).ReadToEnd();
                    status = Handle(context.Request, text, out body);
                }
                catch (Exception ex)
                {
                    status = 400;
                    body = ex.Message;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body == null ? "" : body.ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private int Handle(HttpListenerRequest request, string text, out JToken body)
        {
            body = null;
            string path = request.Url.AbsolutePath;
            string call = path.Substring(path.LastIndexOf('/', path.LastIndexOf('/') - 1));
            if (call == "/hrMobile/login")
            {
                var login = JObject.Parse(text);
                var user = data["users"].FirstOrDefault(u => (string)u["userName"] == (string)login["userName"] && (string)u["password"] == (string)login["password"]);
                if (user == null)
                    return 401;
                string token = Guid.NewGuid().ToString("N");
                usersByToken[token] = user;
                body = new JObject
                {
                    ["userName"] = user["userName"],
                    ["userSurname"] = user["userSurname"],
                    ["email"] = user["email"],
                    ["userId"] = user["userId"],
                    ["accessToken"] = token,
                    ["tenantList"] = new JArray(user["tenants"].Select(id => Tenant((string)id)).Select(t => new JObject { ["tenantId"] = t["tenantId"], ["name"] = t["name"] }))
                };
                return 200;
            }

            string tenantId = request.Headers["tenantId"];
            if (!usersByToken.TryGetValue(request.Headers["access_token"] ?? "", out JToken owner) || !owner["tenants"].Values<string>().Contains(tenantId))
                return 401;
            var tenant = Tenant(tenantId);
            switch (call)
            {
                case "/organization/getBranchBaseList":
                    body = tenant["branches"];
                    return 200;
                case "/organization/getCostCenterList":
                    body = tenant["costCenters"];
                    return 200;
                case "/period/getPeriodList":
                    body = tenant["periods"];
                    return 200;
                case "/payment/getCostCenterDistributionReportForIntegration":
                    body = Report(tenant, JObject.Parse(text));
                    return 200;
                case "/payment/checkCostCenterDistributionReportForIntegration":
                    var asked = JObject.Parse(text);
                    body = new JArray(requests.Values.Where(r => (string)r["tenantId"] == tenantId && (string)r["periodId"] == (string)asked["period"]["code"] && r["voucherNo"] != null
                        && Meet(r["branchIdList"], asked["branchIdList"]) && Meet(r["costCenterIdList"], asked["costCenterIdList"])));
                    return 200;
                case "/payment/saveCostCenterDistributionReportForIntegration":
                    if (!requests.TryGetValue(request.QueryString["requestId"] ?? "", out JObject saved) || (string)saved["tenantId"] != tenantId)
                        return 404;
                    saved["voucherNo"] = request.QueryString["voucherNo"];
                    return 200;
                default:
                    return 404;
            }
        }

        /// <summary>
        /// Sums the period's entries of the asked branches and cost centers per account and
        /// description, and per branch and cost center unless the request cumulates them.
        /// </summary>
        private JObject Report(JToken tenant, JObject asked)
        {
            bool byBranch = !(bool)asked["cumulateByBranch"], byCostCenter = !(bool)asked["cumulateByCostCenter"];
            var rows = tenant["entries"]
                .Where(e => (string)e["period"] == (string)asked["period"]["code"]
                    && Meet(asked["branchIdList"], new JArray(e["branchId"])) && Meet(asked["costCenterIdList"], new JArray(e["costCenterId"])))
                .GroupBy(e => new
                {
                    accountCode = (string)e["accountCode"],
                    description = (string)e["description"],
                    branchId = byBranch ? (string)e["branchId"] : null,
                    costCenterId = byCostCenter ? (string)e["costCenterId"] : null
                })
                .Select(g => new JObject
                {
                    ["branchCode"] = Code(tenant["branches"], g.Key.branchId),
                    ["costCenterCode"] = Code(tenant["costCenters"], g.Key.costCenterId),
                    ["accountCode"] = g.Key.accountCode,
                    ["description"] = g.Key.description,
                    ["debtAmount"] = g.Sum(e => (decimal)e["debt"]),
                    ["creditAmount"] = g.Sum(e => (decimal)e["credit"])
                });
            string requestId = Guid.NewGuid().ToString();
            requests[requestId] = new JObject
            {
                ["requestId"] = requestId,
                ["id"] = requestId,
                ["tenantId"] = tenant["tenantId"],
                ["periodId"] = asked["period"]["code"],
                ["branchIdList"] = asked["branchIdList"],
                ["costCenterIdList"] = asked["costCenterIdList"]
            };
            return new JObject { ["requestId"] = requestId, ["costCenterDistributionReport"] = new JArray(rows) };
        }

        private JToken Tenant(string tenantId)
        {
            return data["tenants"].First(t => (string)t["tenantId"] == tenantId);
        }

        private static string Code(JToken list, string id)
        {
            return (string)list.FirstOrDefault(x => (string)x["id"] == id)?["code"];
        }

        /// <summary>
        /// Two id lists meet when either is empty (all) or they share an id.
        /// </summary>
        private static bool Meet(JToken first, JToken second)
        {
            return !first.Any() || !second.Any() || first.Values<string>().Intersect(second.Values<string>()).Any();
        }
    }
}
