// Start with the stand-in pads: built in place of the program's own start when the project is
// built with -p:PadStandIn=true. It creates Game1, adds the keyboard-driven stand-in pads and
// runs it.
namespace TorroRel
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Components.Add(new StandInPads(game, true));
                game.Run();
            }
        }
    }
}
