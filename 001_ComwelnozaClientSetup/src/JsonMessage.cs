/*
 * Plain data carrier pairing a numeric code with message text.
 */
namespace Com._welnoza.ClientSetup
{
    public class JsonMessage
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
