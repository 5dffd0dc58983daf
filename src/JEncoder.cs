/*
 * Hands encoding to the request itself and returns its JSON text.
 */
namespace EncoderDecoder
{
    public class JEncoder
    {
        public string Encode(Requests.IBaseRequest requestObject)
        {
            return requestObject.Encode();
        }
    }
}
