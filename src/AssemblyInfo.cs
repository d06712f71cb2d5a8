using System.Reflection;
using System.Runtime.CompilerServices;

// Information about this assembly is defined by the following attributes. 
// Change them to the values specific to your project.

[assembly: AssemblyTitle("OutlookSortAddin 3.0.5")]
[assembly: AssemblyDescription("This Outlook AddIn allows the users to search and sort their emails based on addressbook attributes like department, job title, manager, acquaintance date and full name")]
[assembly: AssemblyConfiguration("None")]
[assembly: AssemblyCompany("Sample Author")]
[assembly: AssemblyProduct("OutlookSortAddin 3.0.5")]
[assembly: AssemblyCopyright("Copyright © Sample Author, 2014")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		

#if DEBUG
[assembly: AssemblyKeyFile(@"..\..\..\..\OutlookContactsSortAddInKey.snk")]
#else
[assembly: AssemblyKeyFile(@"..\..\..\..\OutlookContactsSortAddInKey.snk")]
#endif		

// The assembly version has following format :
//
// Major.Minor.Build.Revision
//
// You can specify all values by your own or you can build default build and revision
// numbers with the '*' character (the default):

[assembly: AssemblyVersion("3.0.5.0")]
[assembly: System.CLSCompliant(true)]
