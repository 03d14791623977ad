using GooglePlayGames.OurUtils;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>This is called when a conflict on a saved game update needs to be resolved.</summary>
    /// <param name="resolver"><c>IConflictResolver</c> instance that an object with logic to resolve the conflict can use to retry the update after the conflict has been resolved.</param>
    /// <param name="original">Original version of the saved game metadata.</param>
    /// <param name="originalData">Data for the original version of the saved game metadata.</param>
    /// <param name="unmerged">Conflicting version of the saved game metadata.</param>
    /// <param name="unmergedData">Data for the conflicting version of the saved game metadata.</param>
    public delegate void ConflictCallback(IConflictResolver resolver,
        ISavedGameMetadata original, byte[] originalData,
        ISavedGameMetadata unmerged, byte[] unmergedData);
    
    /// <summary>Used to specify what to do in the event of a conflict when working with a saved game.</summary>
    public enum ConflictResolutionStrategy 
    {
        /// <summary>
        /// Resolve the conflict by using the version of saved game data
        /// that has the highest current play time.
        /// </summary>
        UseLongestPlaytime = 0,

        /// <summary>Resolve the conflict by using the original version
        /// of saved game data. This strategy is only supported
        /// for conflict resolution through IAppStateService.
        /// </summary>
        UseOriginal,

        /// <summary>Resolve the conflict by using the conflicting version
        /// of saved game data.
        /// </summary>
        UseUnmerged,

        /// <summary>Allow the user to resolve the conflict by presenting
        /// an API provided UI that allows the user to pick which of the
        /// two conflict versions should be used.
        /// </summary>
        UseManual,

        /// <summary>Resolve the conflict by using the last version of the
        /// save data to have been successfully committed to the server.
        /// If neither version has been committed before, then fall back
        /// to the original version. This strategy is not supported
        /// for turn-based multiplayer games.
        /// </summary>
        UseLastKnownGood,
        
        /// <summary>
        /// Resolve the conflict by using saved game data with the
        /// latest timestamp indicating when it was saved.
        /// </summary>
        UseMostRecentlySaved
    }
    
    /// <summary>Async continuation API used when a conflict occurs while attempting to update
    /// the saved game CloudDB via an <c>IConflictCallback</c> method registered
    /// with ISavedGameClient.OpenWithAutomaticConflictResolution or 
    /// ISavedgameClient.OpenWithManualConflictResolution.</summary>
    ///
    /// <remarks>This interface is used to continue updating a conflicted
    /// version of saved game metadata.</remarks>
    public interface IConflictResolver {
        /// <summary> The <c>chosenMetadata</c> is expected to be one of the
        /// <paramref name="original" /> or <paramref name="unmerged" /> metadata
        /// that were passed in <c>ConflictCallback</c>.
        /// <para>
        /// Using this <c>chosenMetadata</c> the saved game CloudDB will be updated.</para>
        /// </summary>
        /// <param name="chosenMetadata">Chosen metadata.</param>
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);

        /// <summary> This is used when a new resolved metadata object and data needs to be passed
        /// to the server. This method should be used when there is no resolved metadata object, but
        /// just a resolved update.
        /// <para>
        /// This function takes in a <see cref="SavedGameMetadataUpdate"/>.
        /// This is never the same as the original or unmerged updates, but rather the result of
        /// resolving the differences between the two versions.
        /// 
        /// Using this <paramref name="metadataUpdate"/> and <paramref name="updatedData"/>,
        /// we'll update the saved game CloudDB.</para>
        /// </summary>
        /// 
        /// <param name="chosenMetadata">The metadata that was chosed at the end of the conflicted write.</param>
        /// <param name="metadataUpdate">The changes to make to the metadata.</param>
        /// <param name="updatedData">The binary data associated with this metadata.</param>
        void ResolveConflict(ISavedGameMetadata chosenMetadata, SavedGameMetadataUpdate metadataUpdate, byte[] updatedData);
    }
}
