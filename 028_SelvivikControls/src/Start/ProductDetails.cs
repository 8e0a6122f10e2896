using System.Reflection;

namespace Selvivik
{
    /// <summary>
    /// Name and version of the running program, read from the program's assembly.
    /// </summary>
    public class ProductDetails
    {
        private readonly Assembly _assembly = Assembly.GetEntryAssembly() ?? typeof(ProductDetails).Assembly;

        public string Product
        {
            get
            {
                var attribute = _assembly.GetCustomAttribute<AssemblyProductAttribute>();
                return attribute != null ? attribute.Product : _assembly.GetName().Name;
            }
        }

        public string Version
        {
            get { return _assembly.GetName().Version.ToString(); }
        }
    }
}
