// Stand-in for the IEVersion helper library: there is no Internet Explorer on this machine.
namespace IEVersion
{
    public class IEVersionHelper
    {
        public static string IEVersion
        {
            get { return "none"; }
        }
    }
}
