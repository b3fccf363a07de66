namespace paperCMD.Example
{
    internal static class MailExample
    {
        public static int Run(string[] args)
        {
            return 1;
        }
    }
}
