/*
 * Posts a BaseRequest as JSON through one shared HttpClient and parses the reply as a
 * BaseResponse. The HTTP status is not checked, so any JSON body is read.
 */
using System.Net.Http.Json;

namespace DraleRen.Maui.Classes
{
    public static class HttpHelper
    {
        static readonly HttpClient _client = new HttpClient();

        public static async Task<BaseResponse<TData>?> PostAsync<TData, TValue>(string url, BaseRequest<TValue> request)
        {
            var response = await _client.PostAsJsonAsync(url, request);
            return await response.Content.ReadFromJsonAsync<BaseResponse<TData>>();
        }
    }
}
