// Stands in for Google Play Games' client configuration (GooglePlayGames.BasicApi) and its imported Multiplayer namespace.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }

    public struct PlayGamesClientConfiguration
    {
        internal bool savedGames;

        public class Builder
        {
            bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { savedGames = savedGames };
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    // A namespace of another assembly is only seen through a type in it.
    class NamespaceMarker { }
}
