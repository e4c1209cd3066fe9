/*
 * Declares an empty internal class with only a parameterless constructor.
 */
using System.DirectoryServices.Protocols;

namespace ZALNERA.SSO.Utility.LDAP
{
    class Converts
    {
        public Converts()
        {
        }
    }
}
