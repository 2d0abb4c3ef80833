using System.Reflection;

namespace DARwinAdmin.Util
{
    public class Versioning
    {
        /// <summary>
        /// Gets the version number of the executing assembly
        /// </summary>
        /// <returns></returns>
        public static string GetVersion()
        {
            // Gives the assembly version in Version.ToString() form, such as 1.2.0.0.
            if (!string.IsNullOrWhiteSpace(Assembly.GetExecutingAssembly().GetName().Version!.ToString()))
                return Assembly.GetExecutingAssembly().GetName().Version!.ToString();

            return "0.0.0.dev";
        }

    }
}
