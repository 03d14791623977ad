// Stand-in for the Google Play Games plugin: types the plug-in fragments in src/GooglePlayGames name; declarations only, nothing calls them.
namespace GooglePlayGames
{
    internal interface TokenClient
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    internal class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
    }

    public enum ResponseStatus
    {
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameClient
    {
    }

    public interface ISavedGameMetadata
    {
    }

    public struct SavedGameMetadataUpdate
    {
    }
}
