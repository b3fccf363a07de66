namespace paperCMD.Example
{
    internal static class LicenseExample
    {
        public static int Run(string[] args)
        {
            return 1;
        }
    }
}
