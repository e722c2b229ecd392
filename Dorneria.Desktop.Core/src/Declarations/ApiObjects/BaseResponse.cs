/*
 * Carries the status code, message and optional extra data shared by API responses.
 */
namespace Dorneria.Desktop.Core.Declarations.ApiObjects
{
    internal class BaseResponse
    {
        public int Status { get; set; }
        public string Message { get; set; }
        public object ExtraData { get; set; }

    }

}
