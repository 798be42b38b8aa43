namespace Com._welnoza.ClientWeb.Helper
{
    /// <summary>
    /// The text a yes/no company setting holds for yes; callers compare it after ToLower. The settings
    /// page stores the flags with bool.ToString() ("True"/"False") and other readers use bool.Parse on
    /// the same rows, so yes is "true".
    /// </summary>
    public static class RequestResult
    {
        public const string Yes = "true";
    }
}
