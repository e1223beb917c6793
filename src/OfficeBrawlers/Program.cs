namespace OfficeBrawlers
{
  /// <summary>
  /// The main class.
  /// </summary>
  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    private static void Main(string[] args)
    {
      using (var game = new PRIRATIX.MainGame())
        game.Run();
    }
  }
}
