/// <summary>
/// The world's random numbers: seeded from the day (GameState.GetDateSeed) at each round start, so
/// every player meets the same world on the same day.
/// </summary>
public static class GameRandom
{
    private static System.Random random = null;

    public static void Seed(int seed)
    {
        random = new System.Random(seed);
    }

    private static System.Random Generator()
    {
        if (random == null)
        {
            Seed(GameState.Instance().GetDateSeed());
        }
        return random;
    }

    public static float Range(float min, float max)
    {
        return min + (float)Generator().NextDouble() * (max - min);
    }

    /// <summary>
    /// max is exclusive, as in UnityEngine.Random.
    /// </summary>
    public static int Range(int min, int max)
    {
        return Generator().Next(min, max);
    }
}
