// Stand-in for Json.NET 1.x's JavaScriptConvert, which no registry serves: only the members this library calls, handed on to the served Newtonsoft.Json package.
using System;

namespace Newtonsoft.Json
{
    public static class JavaScriptConvert
    {
        private static readonly DateTime InitialJavaScriptDateTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC of the time taken to UTC.
        /// </summary>
        public static long ConvertDateTimeToJavaScriptTicks(DateTime dateTime)
        {
            return (dateTime.ToUniversalTime().Ticks - InitialJavaScriptDateTicks.Ticks) / TimeSpan.TicksPerMillisecond;
        }

        public static DateTime ConvertJavaScriptTicksToDateTime(long javaScriptTicks)
        {
            return new DateTime(InitialJavaScriptDateTicks.Ticks + javaScriptTicks * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
        }
    }
}
