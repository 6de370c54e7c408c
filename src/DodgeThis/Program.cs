/*
 * Creates the game, runs its loop until it ends, then disposes it.
 */
namespace DodgeThis
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (DodgeThisGame game = new DodgeThisGame())
            {
                game.Run();
            }
        }
    }
}
