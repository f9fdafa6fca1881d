/*
 * Chooses the Play Games client implementation: in the editor a DummyClient, and on every other
 * runtime the AndroidClient. PluginVersion holds the plugin's version constants.
 */
using UnityEngine;

namespace GooglePlayGames
{
    internal class PlayGamesClientFactory
    {
        internal static GooglePlayGames.BasicApi.IPlayGamesClient GetPlatformPlayGamesClient()
        {
            if (Application.isEditor)
            {
                return new GooglePlayGames.BasicApi.DummyClient();
            }

            // Android only for v0.9.02
            return new GooglePlayGames.Android.AndroidClient();
        }
    }

    public class PluginVersion
    {
        public const int VersionInt = 2306;
        public const string VersionString = "0.9.02";
        public const long MinGmsCoreVersionCode = 4452000L;
    }
}
