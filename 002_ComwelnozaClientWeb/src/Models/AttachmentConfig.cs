namespace Com._welnoza.ClientWeb.Models
{
    /// <summary>Where attachments are stored and served from, and the largest size allowed in MB.</summary>
    public class AttachmentConfig
    {
        public float SizeLimitation { get; set; }
        public string RootPath { get; set; }
        public string RootUrl { get; set; }
    }
}
