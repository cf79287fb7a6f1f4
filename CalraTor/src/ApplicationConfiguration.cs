namespace CalraTor;

internal static class ApplicationConfiguration
{
    /// <summary>
    /// This must run before the first form is created.
    /// </summary>
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
#if NET
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
    }
}
