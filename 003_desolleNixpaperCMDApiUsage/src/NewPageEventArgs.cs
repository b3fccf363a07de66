/*
 * Carries the MyPageResult of a newly processed page to handlers, as the same instance it was
 * given.
 */
namespace de.solleNix.paperCMD.Api.Usage
{
    public class NewPageEventArgs
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly MyPageResult _pageResult;

        public MyPageResult PageResult
        {
            get
            {
                return _pageResult;
            }
        }

        public NewPageEventArgs(MyPageResult pageResult)
        {
            _pageResult = pageResult;
        }
    }
}
