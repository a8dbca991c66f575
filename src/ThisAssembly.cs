using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.7.115.8147")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const string AssemblyName = "Resto.Front.Api.VELRERIA.PosDashboard";
    internal const string AssemblyTitle = "Resto.Front.Api.VELRERIA.PosDashboard";
    internal const string RootNamespace = "Resto.Front.Api.VELRERIA.PosDashboardPlugin";

    internal static readonly System.DateTime GitCommitDate = new System.DateTime(639201599580000000L, System.DateTimeKind.Utc);
    internal static readonly System.DateTime GitCommitAuthorDate = new System.DateTime(639201599580000000L, System.DateTimeKind.Utc);
    internal const string GitCommitId = "d825e7078fcd9d96b22b6ec7bef7b9fc4a9662eb";
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = false;

    // Raw assembly information
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "0.6.3.55333";
    internal const string AssemblyInformationalVersion = "0.6.3+d825e7078f";
    internal const string AssemblyVersion = "0.6.0.0";
}
