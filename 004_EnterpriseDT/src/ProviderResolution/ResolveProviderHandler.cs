namespace ProviderResolution
{
    /// <summary>
    /// Gives the object a plug-in asks its host for by name (see IObjectProvider.GetObject).
    /// </summary>
    internal delegate object ResolveProviderHandler(string name);
}
