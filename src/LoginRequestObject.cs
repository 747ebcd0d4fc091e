/*
 * Holds a user name and password for a login request.
 */
namespace PayrollApp.Core
{
    public class LoginRequestObject
    {
        public string userName { get; set; }
        public string password { get; set; }
    }
}
