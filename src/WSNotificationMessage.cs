/*
 * Wraps a notification body's compact JSON for WSNotifier; ToString returns the same text as Body.
 */
namespace EncoderDecoder
{
    internal class WSNotificationMessage
    {
        private string _body;

        public WSNotificationMessage(string body)
        {
            _body = body;
        }

        public string Body
        {
            get { return _body; }
        }

        public override string ToString()
        {
            return _body;
        }
    }
}
