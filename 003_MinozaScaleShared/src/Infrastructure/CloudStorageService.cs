using System.IO;
using System.Threading.Tasks;
using Google.Cloud.Storage.V1;

namespace Minoza.Scale.Shared.Infrastructure
{
    public class CloudStorageService : ICloudStorageService
    {
        private readonly StorageClient storageClient;

        public CloudStorageService()
        {
            this.storageClient = StorageClient.Create();
        }
        
        public async Task<string> UploadFileAsync(Stream stream, string bucketName, string fileNameForStorage)
        {
            var cloudStorageObject = await this.storageClient
                .UploadObjectAsync(bucketName, fileNameForStorage, null, stream);

            return cloudStorageObject.MediaLink;
        }
        
        public async Task<MemoryStream> DownloadFileAsync(string bucketName, string fileNameForStorage)
        {
            var memoryStream = new MemoryStream();
            await this.storageClient.DownloadObjectAsync(bucketName, fileNameForStorage, memoryStream);
            return memoryStream;
        }

        public async Task DeleteFileAsync(string bucketName, string fileNameForStorage)
        {
            await this.storageClient.DeleteObjectAsync(bucketName, fileNameForStorage);
        }
    }
}
