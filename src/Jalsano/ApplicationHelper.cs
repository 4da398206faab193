using Jalsano.WebLicense;

namespace Jalsano
{
    /// <summary>
    /// What the application keeps for every user: the licence.
    /// </summary>
    public class ApplicationHelper
    {
        private static readonly ApplicationHelper _current = new ApplicationHelper();
        private readonly License _license = new License();

        public static ApplicationHelper Current
        {
            get { return _current; }
        }

        public License License
        {
            get { return _license; }
        }
    }
}

namespace Jalsano.Security
{
}
