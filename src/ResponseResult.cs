/*
 * Base response carrying requestId, which IntegratorForNetsis echoes into its result data.
 */
namespace PayrollApp.Core
{
    public class ResponseResult
    {
        public string requestId { get; set; }
    }
}
