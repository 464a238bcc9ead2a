/*
 * Declares one method through which an implementer renders itself as a JSON string.
 */
namespace Nex8Tracking.Internal.Serialize
{
    public interface IJsonSerializer
    {
        string ToJsonString();
    }
}
