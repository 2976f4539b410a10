using Infragistics;
using System.Resources;



/// <summary>
/// A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
internal static class SR
{
    #region Private Vars

    // This member is not intended for general use
    private static ResourceManager _ResourceManager;

    #endregion  // Private Vars

    #region ResourceManager


	// This member is not intended for general use. Use 'GetString(...)' method instead
	private static ResourceManager ResourceManager
    {
        get
        {
            return _ResourceManager;
        }
        set
        {
            _ResourceManager = value;
        }
    }
	#endregion //ResourceManager

    #region GetString


	/// <summary>
	/// Gets a string that has the specified resource name.
	/// </summary>
	/// <param name="resourceName">the name of the string to retrive for the current instance's Culture property setting</param>
	/// <returns>A string that has the specified resource name.</returns>
    internal static string GetString( string resourceName )
    {
        return ResourceManager.GetString(resourceName);
    }
	#endregion

	static SR()
	{
		object[] attributes = typeof(SR).Assembly.GetCustomAttributes(typeof(StringResourceLocationAttribute), true);

		if ( null == attributes || attributes.Length == 0 )
			throw new System.InvalidOperationException("Assembly is missing the StringResourceLocation attribute.");

		StringResourceLocationAttribute locationAttribute = attributes[0] as StringResourceLocationAttribute;

		if ( null == locationAttribute )
			throw new System.InvalidOperationException("Error retrieving the StringResourceLocation attribute.");

		ResourceManager = new System.Resources.ResourceManager(locationAttribute.Location, typeof(SR).Assembly);
	}
}
