namespace Com._welnoza.ClientWeb.Helper
{
    /// <summary>The text a yes/no company setting holds for yes; callers compare it after ToLower.</summary>
    public static class RequestResult
    {
        public const string Yes = "yes";
    }
}
