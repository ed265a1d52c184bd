using System.Resources;
using System.Reflection;
 
 
[assembly: AssemblyVersionAttribute("3.7.0.10")]
