/*
 * The type that JEncoder.Encode takes and that Program hands to Wsock.Send.
 */
namespace EncoderDecoder.Requests
{
    public interface IBaseRequest
    {
        string Encode();
    }
}
