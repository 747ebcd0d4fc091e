/*
 * Pins the rules of the shared helper extensions and the generic JSON serializer through xUnit
 * facts, including how they treat null, blank and malformed input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PayrollApp.Core;
using RestSharp;
using Xunit;

namespace PayrollApp.Core.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void HelpersKeepTheirStatedRules()
        {
            // 5 × 60 × 1000 = 300000.
            Assert.Equal(300000, UtiliyExtentions.ConvertMinutesToMilliseconds(5));
            // 86400000 ms is exactly one day past the Unix epoch, and Kind must stay Unspecified.
            var day = UtiliyExtentions.ConvertUnixDateTimeToDateTime(86400000);
            Assert.Equal(new DateTime(1970, 1, 2), day);
            Assert.Equal(DateTimeKind.Unspecified, day.Kind);
            // A round trip through a non-ASCII word checks that encode and decode use the same
            // text encoding.
            Assert.Equal("Ücret", UtiliyExtentions.Base64Decode(UtiliyExtentions.Base64Encode("Ücret")));
            Assert.Throws<FormatException>(() => UtiliyExtentions.Base64Decode("not base64!"));
            Assert.Equal(new[] { 1, 2, 3 }, new[] { 1, 2 }.Add(3).ToArray());
            // Whitespace-only strings, DBNull and null all count as unassigned.
            Assert.False(" \t".isAssigned());
            Assert.True(" \t".isNotAssigned());
            Assert.False(DBNull.Value.isAssigned());
            Assert.True(((object)null).isNotAssigned());
            Assert.True(((List<int>)null).isEmptyList());
            Assert.False(((List<int>)null).HasItems());
            Assert.True(new List<int> { 1 }.HasItems());
            Assert.False(((IRestResponse)null).IsSuccessful());
            // An OK status still fails when the response status reports an error.
            Assert.False(new RestResponse { StatusCode = System.Net.HttpStatusCode.OK, ResponseStatus = ResponseStatus.Error }.IsSuccessful());
        }

        [Fact]
        public void JsonSerializerDropsNullsAndNeverThrows()
        {
            // DTO members left null are dropped from the output.
            Assert.Equal("{\"code\":\"10\",\"title\":\"Main\"}", JsonSerializer<BranchDTO>.Serialize(new BranchDTO { code = "10", title = "Main" }));
            Assert.Equal("2026/03", JsonSerializer<PeriodDTO>.DeSerialize("{\"code\":\"2026/03\"}").code);
            // Malformed JSON yields null instead of throwing.
            Assert.Null(JsonSerializer<PeriodDTO>.DeSerialize("{not json"));
        }
    }
}
