namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum DataSource
    {
        /// <summary>
        /// Attempt to read from cache, falling back to network if no cached image available.
        /// <para>The first time a given image gets loaded, it'll always be requested from the
        /// network. </para>
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Always requests the image over the network, bypassing any cached data.
        /// </summary>
        ReadNetworkOnly = ReadCacheOrNetwork + 1
    }
}
