/*
 * Shared helpers: time and Base64 conversions, null or empty checks, and RestSharp request and
 * response logging. The checks are extension methods. The string overloads also treat whitespace
 * as empty, and the object overloads also treat DBNull as empty. RestLogInfo builds one log text
 * from the two Info methods, and the response Info reuses IsSuccessful.
 */
using PayrollApp.Core;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PayrollApp;
using RestSharp;
namespace PayrollApp.Core
{
    public static class UtiliyExtentions
    {
        /// <summary>
        /// For example, 5 gives 300000. Inputs above 35791 exceed the int range.
        /// </summary>
        public static int ConvertMinutesToMilliseconds(int minutes)
        {
            return minutes * 60 * 1000;
        }
        /// <summary>
        /// Response must not be null: Info reads its members directly.
        /// </summary>
        public static string RestLogInfo(RestClient _client, IRestRequest Request, IRestResponse Response)
        {
            StringBuilder log = new StringBuilder();
            log.AppendLine("Request Info");
            log.AppendLine(Request.Info(_client));
            log.AppendLine("Response Info");
            log.AppendLine(Response.Info());
            return log.ToString();
        }
        /// <summary>
        /// Takes milliseconds, not seconds, so 86400000 adds one day to the epoch start. The result
        /// has DateTimeKind.Unspecified.
        /// </summary>
        public static DateTime ConvertUnixDateTimeToDateTime(long unixTime)
        {
            return new DateTime(1970, 1, 1).Add(TimeSpan.FromMilliseconds(unixTime));
        }

        /// <summary>
        /// Throws FormatException on invalid Base64 and ArgumentNullException on null.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
        /// <summary>
        /// For example, "Hi" gives "SGk=". A null input throws.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        /// <summary>
        /// Lazy: source is read only when the result is enumerated, so a null source throws then,
        /// not at the call.
        /// </summary>
        public static IEnumerable<T> Add<T>(this IEnumerable<T> source, T value)
        {
            foreach (T item in source)
            {
                yield return item;
            }
            yield return value;
        }
        /// <summary>
        /// Whitespace-only strings count as not assigned, so "  " gives false.
        /// </summary>
        public static bool isAssigned(this string tmp)
        {
            if (tmp == null || tmp == string.Empty || tmp.Trim().Length == 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Catches DBNull from database reads as well as null.
        /// </summary>
        public static bool isAssigned(this object tmp)
        {
            if (tmp == null || tmp is DBNull)
                return false;
            else
                return true;
        }
        public static bool isNotAssigned(this string tmp)
        {
            if (tmp == null || tmp == string.Empty || tmp.Trim().Length == 0)
                return true;
            else
                return false;
        }
        public static bool isNotAssigned(this object tmp)
        {
            if (tmp == null || tmp is DBNull)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Null counts as empty, so this returns true for null.
        /// </summary>
        public static bool isEmptyList(this IList tmp)
        {
            if (tmp == null || tmp.Count == 0)
                return true;
            else return false;
        }
        /// <summary>
        /// Calls the object overload of isAssigned, so a null list returns false instead of
        /// throwing.
        /// </summary>
        public static bool HasItems(this IList list)
        {
            if (list.isAssigned() && list.Count > 0)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Success needs a 2xx status and a Completed transfer. A null response returns false.
        /// </summary>
        public static bool IsSuccessful(this IRestResponse Response)
        {
            if (Response.isAssigned())
                return ((int)Response.StatusCode >= 200 && (int)Response.StatusCode <= 299) &&
                        Response.ResponseStatus == ResponseStatus.Completed;

            else return false;
        }
        /// <summary>
        /// Information about the response
        /// </summary>
        public static string Info(this IRestResponse Response)
        {
            // The anonymous object fixes the member names in the logged JSON.
            var response = new
            {
                statusCode = Response.StatusCode,
                content = Response.Content,
                headers = Response.Headers,
                responseUri = Response.ResponseUri,
                errorMessage = Response.ErrorMessage,
                isSuccess = Response.IsSuccessful()
            };
            return JsonConvert.SerializeObject(response);
        }
        /// <summary>
        /// Information about the request
        /// </summary>
        public static string Info(this IRestRequest Request, RestClient _client)
        {
            // BuildUri gives the full address the client would call, with parameters applied.
            var request = new
            {
                resource = Request.Resource,
                // Parameters are custom anonymous objects in order to have the parameter type as a nice string
                // otherwise it will just show the enum value
                parameters = Request.Parameters.Select(parameter => new
                {
                    name = parameter.Name,
                    value = parameter.Value,
                    type = parameter.Type.ToString()
                }),
                // ToString() here to have the method as a nice string otherwise it will just show the enum value
                method = Request.Method.ToString(),
                // This will generate the actual Uri used in the request
                uri = _client.BuildUri(Request),
            };
            return JsonConvert.SerializeObject(request);
        }

    }
}
