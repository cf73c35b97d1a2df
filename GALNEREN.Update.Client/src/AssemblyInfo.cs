using System;
using System.Reflection;
using System.Runtime.CompilerServices;

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to your project.
[assembly: AssemblyTitle("GALNEREN.Update.Client")]
#if GALNEREN_SERVICE
[assembly: AssemblyDescription("Update Service WinForms Client")]
#else
[assembly: AssemblyDescription("Update Client App")]
#endif
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("GALNEREN")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyCopyright("Sample Author")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("1.0.0.0")]
