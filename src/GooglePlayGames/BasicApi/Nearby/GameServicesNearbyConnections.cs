namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>Listener invoked when a new advertiser is found.</summary>
    public interface IDiscoveryListener
    {
        /// Called when a new advertiser is found.
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// Called when we no longer see a previously discovered advertiser.
        void OnEndpointLost(string lostEndpointId);
    }
    
    /// <summary>Listener to invoke when a message is received.</summary>
    public interface IMessageListener
    {
        /// Called when a byte array payload was received from the endpoint with the given id.
        /// <param name="remoteEndpointId">The id of the Endpoint that sent the message to the
        /// current device.</param>
        /// <param name="data">The payload.</param>
        /// <param name="isReliableMessage">If the payload was delivered with reliability.</param>
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

        /// Called when the remote endpoint disconnects from us.
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
    
    /// <summary>Initialization status codes.</summary>
    public enum InitializationStatus
    {
        /// The operation completed successfully.
        Success = 0,

        /// A newer version of the Games client is required. The user might be prompted to update
        /// the app from the store
        VersionUpdateRequired = 1,

        ///An internal error occurred.
        InternalError = 2
    }
}
