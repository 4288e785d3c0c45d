/*
 * Exposes each embedded XML template as a string property. Each access opens and reads the
 * resource afresh, so a caller that uses a property twice reads the stream twice.
 */
using System.IO;
using System.Reflection;

namespace modernFVC.Properties
{
    /// <summary>
    /// The parameter templates, embedded from modernFVC/src/Templates (one file each).
    /// </summary>
    internal static class Resources
    {
        internal static string main => Read("main");
        internal static string template => Read("template");
        internal static string template3 => Read("template3");
        internal static string template_m01 => Read("template_m01");
        internal static string template3_m01 => Read("template3_m01");
        internal static string template0_m01 => Read("template0_m01");
        internal static string templateVfd1_m01 => Read("templateVfd1_m01");
        internal static string MCtemplate => Read("MCtemplate");
        internal static string MCtemplate3 => Read("MCtemplate3");
        internal static string errors_m01 => Read("errors_m01");
        internal static string errors_m01_3 => Read("errors_m01_3");

        private static string Read(string name)
        {
            // The manifest name is "Templates." plus the property's name plus ".xml", so template3
            // reads Templates.template3.xml. An unknown name yields a null stream, and the
            // StreamReader constructor then throws.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Templates." + name + ".xml"))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
