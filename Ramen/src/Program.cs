 
/*
 * Runs the game, storing the command-line arguments as dev-mode arguments only when exactly two
 * are given.
 */
namespace Ramen
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 2)
                Globals.DevModeArgs = args;
            using (GameMain game = new GameMain())
                game.Run();
        }
    }
}
