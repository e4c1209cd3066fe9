/*
 * Holds four strings naming an interface, an assembly, a type and a file as plain get/set
 * properties, with no checks; nothing here loads or resolves them.
 */
namespace ZALNERA.SSO.Utility
{
    class InterfaceDefinition
    {
        private string _InterfaceName;
        private string _AssemblyName;
        private string _TypeName;
        private string _FileName;

        public string InterfaceName
        {
            get { return _InterfaceName; }
            set { _InterfaceName = value; }
        }

        public string AssemblyName
        {
            get { return _AssemblyName; }
            set { _AssemblyName = value; }
        }

        public string TypeName
        {
            get { return _TypeName; }
            set { _TypeName = value; }
        }

        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

    }
}
