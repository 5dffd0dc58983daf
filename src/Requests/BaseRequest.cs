/*
 * Abstract base that ties each request class to IBaseRequest.Encode.
 */
namespace EncoderDecoder.Requests
{
    public abstract class BaseRequest : IBaseRequest
    {
        public abstract string Encode();
    }
}
