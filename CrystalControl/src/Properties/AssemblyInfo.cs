using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("CrystalControl")]
[assembly: AssemblyDescription("Configures sytaZo gauges and their modules, updates their firmware and downloads their recorded runs")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("GarvoNia")]
[assembly: AssemblyProduct("CrystalControl")]
[assembly: AssemblyCopyright("Copyright © GarvoNia")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]

// The fourth part of the file version is the release letter About shows (1 is 'a').
[assembly: AssemblyVersion("2.0.0.1")]
[assembly: AssemblyFileVersion("2.0.0.1")]
