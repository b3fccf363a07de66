namespace paperCMD.Example
{
    internal static class ScanExample
    {
        public static int Run(string[] args)
        {
            return 1;
        }
    }
}
