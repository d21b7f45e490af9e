// Stand-in for the rail SDK (WeGame): the types that the game's callback delegates name. No rail client runs here.
namespace rail
{
    public enum RAILEventID
    {
    }

    public enum EnumRailVoiceCaptureFormat
    {
    }

    public class EventBase
    {
    }
}
