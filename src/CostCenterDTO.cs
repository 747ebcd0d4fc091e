/*
 * Cost center record bound from JSON, carrying the branches it covers. Info joins code and title
 * as "code \ title" and is not serialized.
 */
using System;
using System.Collections.Generic;

namespace PayrollApp.Core
{
    public class CostCenterDTO
    {
        public string classType { get; set; }
        public string id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public List<BranchDTO> branchDtoList { get; set; }
        public String status { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string Info { get => code+" \\ " + title; }
    }
}
