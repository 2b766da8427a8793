/*
 * Declares asynchronous cloud file storage operations, upload, download and delete, each
 * addressing a file by bucket name and storage file name.
 */
using System.IO;
using System.Threading.Tasks;

namespace Minoza.Scale.Shared.Infrastructure
{
    public interface ICloudStorageService
    {
        Task<string> UploadFileAsync(Stream stream, string bucketName, string fileNameForStorage);
        Task<MemoryStream> DownloadFileAsync(string bucketName, string fileNameForStorage);
        Task DeleteFileAsync(string bucketName, string fileNameForStorage);
    }
}
