/*
 * JSON envelopes: a request wraps one Value; a response carries success, errorMessage and data.
 */
namespace DraleRen.Maui.Classes
{
    public class BaseRequest<T>
    {
        public T? Value { get; set; }
    }

    public class BaseResponse<T>
    {
        public bool success { get; set; }
        public string? errorMessage { get; set; }
        public T? data { get; set; }
    }
}
