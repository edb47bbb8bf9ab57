namespace DraroNixSandbox
{
    public static class Program
    {
        // The start: create the game and run it
        static void Main()
        {
            using (LWBaseGame game = new LWBaseGame())
            {
                game.Run();
            }
        }
    }
}
