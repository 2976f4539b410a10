using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Resources;
using System.Runtime.Versioning;
using System.Windows.Markup;



[assembly: CLSCompliantAttribute(true)]
#region AssemblyRef CLASS
/// <summary>
/// <para><seealso cref="AssemblyRef"/></para>
/// </summary>
internal class AssemblyRef
{
	private const string DesignAssemblyNameSuffix = ".Design";
	internal const string AssemblyName = @"InfragisticsWPF4.Controls.Menus.XamDataTree.v19.1.Design";
	internal const string AssemblyProduct = @"Infragistics Ultimate";
	internal const string AssemblyDescriptionBase = @"DataTree Component for WPF - Design Assembly";
}
#endregion //AssemblyRef
