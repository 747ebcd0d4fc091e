/*
 * Tenant entry in a user's tenant list. Fields typed object accept any JSON value shape when bound
 * by Json.NET.
 */
using System.Collections.Generic;

namespace PayrollApp.Core
{
    public class Tenant
    {
        public object active { get; set; }
        public string description { get; set; }
        public string extraData { get; set; }
        public List<object> icon { get; set; }
        public string tenantId { get; set; }
        public string name { get; set; }
        public object url { get; set; }
        public string employeeId { get; set; }
        public object message { get; set; }
    }
}
