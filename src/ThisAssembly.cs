#pragma warning disable
using System;
using System.Reflection;

/// <summary>Provides programmatic access to the assembly metadata for this project.</summary>
[global::System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.139.59561")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
static class ThisAssembly {
        /// <summary>The last component of the version number used for package versions.</summary>
        internal const string AssemblyInformationalVersion = "1.0.6+bda39b84e3";
        /// <summary>The Git commit date of the commit from which this assembly was built.</summary>
        internal static readonly DateTime GitCommitDate = new DateTime(638550657340000000L, DateTimeKind.Utc);
        /// <summary>The Git commit ID (hash) of the commit from which this assembly was built.</summary>
        internal const string GitCommitId = "bda39b84e39afa75ed692e96036890a96994af79";
        /// <summary>Indicates whether the public release APIs are updated and current.</summary>
        internal const Boolean IsPublicRelease = true;
        /// <summary>Indicates whether this build is a prerelease.</summary>
        internal const Boolean IsPrerelease = false;
        /// <summary>The file version number.</summary>
        internal const string AssemblyFileVersion = "1.0.6.48547";
        /// <summary>The configuration that this assembly was built in.</summary>
        internal const string AssemblyConfiguration = "Release";
        /// <summary>The assembly version number.</summary>
        internal const string AssemblyVersion = "1.0.6.48547";
        /// <summary>The simple name of this project: ObvoVel</summary>
        internal const string AssemblyName = "Resto.Front.Api.ObvoVel";
        /// <summary>
        /// Generated metadata constant, kept equal to the assembly and root namespace names.
        /// </summary>
        internal const string RootNamespace = "Resto.Front.Api.ObvoVel";
        internal const string AssemblyTitle = "Resto.Front.Api.ObvoVel";
}
#pragma warning restore
