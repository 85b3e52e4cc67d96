/*
 * Starts the game, runs its loop and disposes it when the loop ends.
 */
namespace TalkingIsAFreeAction
{
    public static class Program
    {
        static void Main()
        {
            using (Main game = new Main()) game.Run();
        }
    }
}
