/*
 * User profile holding names, email, user id, access token and the tenants the user belongs to.
 */
using System.Collections.Generic;

namespace PayrollApp.Core
{
    public class PayrolUserInfo
    {
        public string userName { get; set; }
        public string userSurname { get; set; }
        public string email { get; set; }
        public string accessToken { get; set; }
        public List<Tenant> tenantList { get; set; }
        public string userId { get; set; }
    }
}
