using GooglePlayGames.BasicApi;

namespace GooglePlayGames.Native
{
    /// <summary>
    /// Neither call returns a result. Outcomes reach the caller only through the listener passed
    /// in.
    /// </summary>
    internal interface AppStateClient
    {
        /// <summary>
        /// Loads the state at the specified slot.
        /// </summary>
        /// <param name="slot">Slot.</param>
        void LoadState(int slot,OnStateLoadedListener listener);

        /// <summary>
        /// Updates the state at the specified slot.
        /// </summary>
        /// <param name="slot">Slot.</param>
        /// <param name="data">Data.</param>
        void UpdateState(int slot, byte[] data,OnStateLoadedListener listener);
    }
}
