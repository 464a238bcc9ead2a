/*
 * Each constructor stores its one name and value in the inherited object through Put, so one
 * parameter carries a single pair.
 */
namespace Nex8Tracking
{
    // One named value sent with a custom event.
    public sealed class CustomParameter : Nex8Tracking.Internal.Serialize.JsonObject
    {
        public CustomParameter(string name, string value)
        {
            this.Put(name, value);
        }

        public CustomParameter(string name, int value)
        {
            this.Put(name, value);
        }

        public CustomParameter(string name, double value)
        {
            this.Put(name, value);
        }
    }
}
