/*
 * Models the JSON envelope of a web API reply: a raw result string, a success flag and an optional
 * error object whose code, message, details and validation errors are all plain strings, read by
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Miverio.IA.WebApiClient.Model
{
    class AppRequestResult
    {
        /// <summary>
        /// Required.Default on every field lets a key be absent or null without failing
        /// deserialization; a missing success key leaves Success false.
        /// </summary>
        [JsonProperty(PropertyName = "result", Required = Required.Default)]
        public string Result { get; set; }

        /// <summary>
        /// 接口是否访问成功
        /// </summary>
        [JsonProperty(PropertyName = "success", Required = Required.Default)]
        public bool Success { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        [JsonProperty(PropertyName = "error", Required = Required.Default)]
        public ErrorResult Error { get; set; }
    }

    class ErrorResult
    {
        [JsonProperty(PropertyName = "code", Required = Required.Default)]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "message", Required = Required.Default)]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "details", Required = Required.Default)]
        public string Details { get; set; }

        [JsonProperty(PropertyName = "validationErrors", Required = Required.Default)]
        public string ValidationErrors { get; set; }
    }
}
