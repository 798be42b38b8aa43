/*
 * Checks whether a stored file can be read as an image, and writes a scaled-down JPEG copy of it
 * beside the original. Both methods catch every exception and report failure as false, so a caller
 * learns only whether the step worked, never why it failed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// 附件图片处理：判断是否图片、生成缩略图
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// 文件能否作为图片读取
        /// </summary>
        public static bool IsImage(string filePath)
        {
            try
            {
                using (var image = Image.FromFile(filePath))
                {
                    // A decoded image with a zero-length side counts as not an image.
                    return image.Width > 0 && image.Height > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 生成不超过 maxWidth x maxHeight 的等比缩略图，存为同目录下的 {文件名}-small.jpg
        /// </summary>
        public static bool CreateThumbnail(string filePath, int maxWidth, int maxHeight)
        {
            try
            {
                using (var image = Image.FromFile(filePath))
                {
                    // The ratio is capped at 1, so small images are never enlarged; e.g. 1600x900
                    // into 200x200 gives min(0.125, 0.222) = 0.125, so the thumbnail is 200x112.
                    double ratio = Math.Min(1d, Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height));
                    // Truncation could give 0 for a very thin image, which Bitmap rejects, so each
                    // side is kept at least 1.
                    int width = Math.Max(1, (int)(image.Width * ratio));
                    int height = Math.Max(1, (int)(image.Height * ratio));
                    using (var thumbnail = new Bitmap(width, height))
                    using (var graphics = Graphics.FromImage(thumbnail))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        // JPEG has no transparency, so the canvas is filled white first and
                        // transparent parts of the source come out white.
                        graphics.Clear(Color.White);
                        graphics.DrawImage(image, 0, 0, width, height);
                        // For example, /up/a.png gives /up/a-small.jpg; the extension is always
                        // .jpg, whatever the source format.
                        string thumbnailPath = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + "-small.jpg");
                        thumbnail.Save(thumbnailPath, ImageFormat.Jpeg);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
