/*
 * Adds text-based reads and writes on top of any IFileSystem by converting strings to and from the
 * byte arrays its Read and Write take, either as UTF-8 text or as Base64.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace OrderCentral.Xamarin.Services.Abstractions
{
    public static class FileSystemExtensions
    {
        public static async Task<bool> Write(this IFileSystem file, string path, string content)
        {
            var bytes = Encoding.UTF8.GetBytes(content);
            return await file.Write(path, bytes);
        }

        public static async Task<bool> WriteBase64(this IFileSystem file, string path, string content)
        {
            // Convert.FromBase64String throws a FormatException on content that is not valid
            // Base64, before anything is written.
            var bytes = Convert.FromBase64String(content);
            return await file.Write(path, bytes);
        }

        public static async Task<string> ReadAsString(this IFileSystem file, string path)
        {
            var bytes = await file.Read(path);
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        public static async Task<string> ReadBase64(this IFileSystem file, string path)
        {
            return Convert.ToBase64String(await file.Read(path));
        }
    }
}
