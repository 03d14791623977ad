using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.OurUtils;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// A delegate invoked when an invitation to a game is received.
    /// </summary>
    public delegate void InvitationReceivedDelegate(Multiplayer.Invitation invitation, bool shouldAutoAccept);
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// A delegate used to return Tbm matches to the calling application.
    /// </summary>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
