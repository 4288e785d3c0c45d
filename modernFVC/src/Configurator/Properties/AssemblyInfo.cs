using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("FVC")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("WinForms.Tests")]
