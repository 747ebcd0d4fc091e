/*
 * Branch record bound from JSON with Json.NET. Info joins code and title with a backslash for
 * display and is kept out of serialization.
 */
using System;

namespace PayrollApp.Core
{
    public class BranchDTO
    {
        public string classType { get; set; }
        public string id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public String status { get; set; }
        public String countryCode { get; set; }
        public string defaultCurrency { get; set; }

        /// <summary>
        /// The literal escapes the backslash, so code "01" and title "Main" give "01 \ Main".
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Info { get => code + " \\ " + title; }
    }
}
