/*
 * Declares a public class that has no members.
 */
namespace CertDaemon
{
    public class haproxyUtil
    {

    }
}
