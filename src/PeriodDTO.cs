/*
 * Period record. Start and end dates are kept as strings, and order values as integers.
 */
namespace PayrollApp.Core
{
    public class PeriodDTO
    {
        public string id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public int periodOrder { get; set; }
        public int globalPeriodOrder { get; set; }
    }
}
