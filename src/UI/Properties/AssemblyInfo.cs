/*
 * The program's version, shown by SystemInfo.PNavigatorVersion and compared by the update check.
 */
using System.Reflection;

[assembly: AssemblyTitle("EVDEREN P-Navigator")]
[assembly: AssemblyVersion("1.0.0.0")]
